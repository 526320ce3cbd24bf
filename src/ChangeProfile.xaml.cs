/*
 * Lets the user edit their profile (mobile number, company, user name and date of birth) against
 * server pages keyed by the device id. The page loads the current profile and cart count, then
 * checks the form on save. If the stored number counts as verified, it posts the update at once.
 * Otherwise it sends an OTP, shows the OTP panel and posts the update only after the server
 * accepts the code. When opened for registration, it reports the outcome to subscribers through
 * UserVerify before popping itself.
 */
using GARSALIX.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeProfile : ContentPage
    {
        /// <summary>
        /// isTap stops re-entry while a tap is being handled, and each guarded handler resets it
        /// when done. verify being true lets OnSave skip the OTP step.
        /// </summary>
        private bool isTap = false, verify = false;
        /// <summary>
        /// Holds the mobile number loaded from the server, and after Verify_No runs, the number the
        /// user typed.
        /// </summary>
        private string oldno;
        /// <summary>
        /// Set only by the registration constructor, so UserVerify fires only when this page is
        /// part of registration.
        /// </summary>
        private bool cRegister = false;
        /// <summary>
        /// Shared by the OTP send, check and resend calls; the profile, cart and save requests each
        /// create their own client.
        /// </summary>
        HttpClient _client = new HttpClient();

        /// <summary>
        /// Raised with true after a successful OTP check and save, and with false when the user
        /// backs out; both happen only in registration mode.
        /// </summary>
        public event EventHandler<bool> UserVerify;
        public ChangeProfile()
        {
            InitializeComponent();

            // Shows the loading overlay until GetUser finishes, whatever its outcome.
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            GetUser();
        }

        public ChangeProfile(bool register)
        {
            InitializeComponent();
            cRegister = register;

            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            // Routes the Shell back arrow through GoBack, so backing out can close the OTP panel
            // or raise UserVerify(false).
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior() { Command = new Command(() => { GoBack(); }) });
            GetUser();
        }

        protected override void OnAppearing()
        {
            GetCart();
            base.OnAppearing();
        }

        private async void GetCart()
        {
            try
            {
                // The badge stays hidden unless the request and parsing succeed and the count is
                // nonzero.
                fcart.IsVisible = false;
                HttpClient client = new HttpClient();
                var query = $"unid={App.pDeviceId}";
                string json = await client.GetStringAsync(App.pUrl + $"getCart.aspx?{query}");
                List<Dictionary<string, object>> response = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(json);
                // The first row's CNT value must fit in a short; a parse failure lands in the
                // empty catch.
                short CartCount = short.Parse(response[0]["CNT"].ToString());
                cart.Text = CartCount.ToString();
                if (CartCount != 0)
                {
                    fcart.IsVisible = true;
                }
                else
                {
                    fcart.IsVisible = false;
                }
            }
            catch (Exception)
            {

            }
        }
        private async void GetUser()
        {
            try
            {
                HttpClient client = new HttpClient();
                var query = $"unid={App.pDeviceId}";
                string json = await client.GetStringAsync(App.pUrl + $"getuser.aspx?{query}");
                List<Dictionary<string, object>> response = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(json);
                verify = true;
                oldno = response[0]["MOBNO"].ToString();
                // An empty stored number, or one equal to the fixed value compared on the next
                // line, counts as unverified and forces the OTP step on save.
                if (String.IsNullOrWhiteSpace(oldno)) { verify = false; }
                else if (oldno == " 9999999999") { verify = false; }
                mobno.Text = response[0]["MOBNO"].ToString();
                company.Text = response[0]["COMPNAME"].ToString();
                username.Text = response[0]["USERNAME"].ToString();
                // The server date is read as month/day/year: "07/15/1990" splits into
                // ["07","15","1990"] and gives 15 July 1990. Any other shape throws, and the catch
                // leaves the picker unchanged.
                string[] sdate = response[0]["DATEOFBIRTH"].ToString().Split('/');
                dob.Date = new DateTime(int.Parse(sdate[2]), int.Parse(sdate[0]), int.Parse(sdate[1]));
            }
            catch (Exception)
            {

            }
            // These lines sit outside the try, so the overlay is hidden even when loading fails.
            activityIndicator.IsRunning = false;
            popup.IsVisible = false;
        }
        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap) { return; }
            isTap = true;
            // isTap stays set until the push completes, which blocks a second cart page from a
            // double tap.
            await Navigation.PushAsync(new Views.Cart(), false);
            isTap = false;
        }

        private void Verify_No(object sender, EventArgs e)
        {
            if (isTap) { return; }
            isTap = true;
            // Marks the number as needing verification, so the next save goes through
            // VerifyMobile.
            verify = false;
            oldno = mobno.Text;
            isTap = false;
        }

        private void Back_Tapped(object sender, EventArgs e)
        {
            GoBack();
        }
        private async void GoBack()
        {
            if (isTap) { return; }
            isTap = true;
            // While the OTP panel is open, back returns to the form instead of leaving the page.
            if (otpChk.IsVisible)
            {
                otpChk.IsVisible = false;
                main.IsVisible = true;
                popup.IsVisible = false;
            }
            else
            {
                if (cRegister)
                    this.UserVerify?.Invoke(this, false);
                await Navigation.PopAsync();
            }
            isTap = false;
        }

        private async void OnSave(object sender, EventArgs e)
        {
            bool isError = false;
            if (String.IsNullOrWhiteSpace(mobno.Text))
            {
                await DisplayAlert(App.pTitle, "Please enter Mobile No.", "Ok");
                isError = true;
            }
            else if (mobno.Text.Substring(0, 1) == "0" || mobno.Text.Substring(0, 1) == "+" || mobno.Text.Length <= 9)
            {
                await DisplayAlert(App.pTitle, "Please enter a valid 10 digit Mobile No. It should not start with 0 or + ", "Ok");
                isError = true;
            }

            if (!isError)
            {
                if (String.IsNullOrEmpty(company.Text))
                {
                    await DisplayAlert(App.pTitle, "Please enter Company Name.", "Ok");
                    isError = true;
                }
            }

            if (!isError)
            {
                // The name GUEST in any letter case is refused along with blank input.
                if (String.IsNullOrWhiteSpace(username.Text) || (username.Text.ToUpper() == "GUEST"))
                {
                    await DisplayAlert(App.pTitle, "Please enter a valid Usr Name.", "Ok");
                    isError = true;
                }
            }
            if (!isError)
            {
                // A birth date of 1 January 1900 is rejected.
                if (dob.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) == "01/01/1900")
                {
                    await DisplayAlert(App.pTitle, "Please enter valid Date of Birth.", "Ok");
                    isError = true;
                }
                else
                    isError = false;
            }
            if (!isError)
            {
                if (verify)
                {
                    // OnSaveUser returns true only when the request or parsing throws, so the page
                    // pops in every other case.
                    isError = await OnSaveUser();
                    if (!isError)
                        await Navigation.PopAsync();
                }
                else
                    VerifyMobile();
            }
        }

        private async void VerifyMobile()
        {
            try
            {
                var query = $"unid={App.pDeviceId}";
                query += "&mobverify=1";
                query += $"&mobno={HttpUtility.UrlEncode(mobno.Text)}";
                // The extra parameters ask the server to send the OTP to the typed number.
                string json = await _client.GetStringAsync(App.pUrl + $"ResendOtp.aspx?{query}");
                List<Dictionary<string, object>> response = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(json);
                activityIndicator.IsRunning = false;
                byte result = byte.Parse(response[0]["result"].ToString());
                if (result == 1)
                {
                    await DisplayAlert(App.pTitle, "OTP Sent.", "Ok");
                    // otpexpiry gives the countdown length in seconds and must fit in a short.
                    OtpOption(response[0]["otptext"].ToString(), short.Parse(response[0]["otpexpiry"].ToString()));
                }
                else
                {
                    await DisplayAlert(App.pTitle, "Some Issue. OTP not sent. Try again later!", "Ok");
                }
            }
            catch (Exception)
            {
                await DisplayAlert(App.pTitle, "Some Issue. OTP not sent. Try again later!", "Ok");
            }
        }

        private void OtpOption(string otptext, int otpSeconds)
        {
            Title = "OTP";
            main.IsVisible = false;
            otpChk.IsVisible = true;
            popup.IsVisible = false;
            otp.Focus();
            // Turns the literal backslash-n sequences in the server text into real line breaks.
            otptext = otptext.Replace("\\n", Environment.NewLine);
            otphead.Text = otptext;
            resend.Text = "Resend OTP";
            resend.IsEnabled = false;

            // The closure captures this counter, and each tick counts it down. With 90 seconds,
            // the first tick shows "Resend OTP(01:29)". The tick after it reaches zero re-enables
            // the button and stops the timer.
            int TotalSec = otpSeconds;
            resend.Text = "";
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                if (TotalSec == 0)
                {
                    resend.Text = "Resend OTP";
                    resend.IsEnabled = true;
                    return false; // True = Repeat again, False = Stop the timer
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    resend.IsEnabled = false;
                    TotalSec--;
                    TimeSpan t = TimeSpan.FromSeconds(TotalSec);
                    resend.Text = string.Format("Resend OTP({0:00}:{1:00})", t.Minutes, t.Seconds);
                });

                return true; // True = Repeat again, False = Stop the timer
            });
        }

        private async void ChkOTP_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            try
            {
                // otp.Text is added to the query without URL encoding.
                var json = await _client.GetStringAsync(App.pUrl + $"chkOtp.aspx?unid={App.pDeviceId}&otp={otp.Text}&mobverify=1");
                List<Dictionary<string, object>> response = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(json);
                byte result = byte.Parse(response[0]["result"].ToString());
                if (result == 1)
                {
                    // Result 1 means the code was accepted. The profile is then saved, and the
                    // page closes no matter what the save returns.
                    await OnSaveUser();
                    if (cRegister)
                        this.UserVerify?.Invoke(this, true);
                    await Navigation.PopAsync();
                }
                else if (result == 2 || result == 0)
                {
                    // Result 2 means the code expired and 0 means it did not match. Other values
                    // do nothing.
                    if (result == 2)
                        await DisplayAlert(App.pTitle, "OTP Expired.Please click on Resend for New OTP.", "Ok");
                    else
                        await DisplayAlert(App.pTitle, "Invalid OTP.", "Ok");
                    otp.Focus();
                }
            }
            catch (Exception)
            {
                await DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
            ((Button)sender).IsEnabled = true;
        }

        private async void Resend_Clicked(object sender, EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            try
            {
                // Unlike VerifyMobile, this request sends only the device id.
                var json = await _client.GetStringAsync(App.pUrl + $"ResendOtp.aspx?unid={App.pDeviceId}");
                List<Dictionary<string, object>> response = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(json);
                byte result = byte.Parse(response[0]["result"].ToString());
                if (result == 1)
                {
                    await DisplayAlert(App.pTitle, "OTP Sent.", "Ok");
                    OtpOption(response[0]["otptext"].ToString(), short.Parse(response[0]["otpexpiry"].ToString()));
                }
                else if (result == 2)
                {
                    // Result 2 reopens the OTP panel without restarting the countdown.
                    main.IsVisible = false;
                    otpChk.IsVisible = true;
                    otp.Focus();
                }
            }
            catch (Exception)
            {
                await DisplayAlert(App.pTitle, "Please try again later", "Ok");
            }
            ((Button)sender).IsEnabled = true;
        }
        protected override bool OnBackButtonPressed()
        {
            GoBack();
            // Returning true suppresses the default back navigation, so GoBack decides what
            // happens.
            return true;
        }

        private async Task<bool> OnSaveUser()
        {
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            bool isError = false;
            try
            {
                HttpClient client = new HttpClient();
                var query = $"unid={App.pDeviceId}";
                query += $"&compname={HttpUtility.UrlEncode(company.Text)}";
                query += $"&username={HttpUtility.UrlEncode(username.Text)}";
                query += $"&mobno={HttpUtility.UrlEncode(mobno.Text)}";
                // The date of birth is sent day first, while GetUser reads it month first.
                query += $"&dob={dob.Date.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)}";
                string json = await client.GetStringAsync(App.pUrl + $"UpdateUser.aspx?{query}");
                activityIndicator.IsRunning = false;
                List<Dictionary<string, object>> result = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(json);
                // Success and failure are only shown as a short alert here. A "not saved" result
                // still leaves isError false.
                if (result[0]["result"].ToString() == "1")
                {
                    DependencyService.Get<IMessage>().ShortAlert("Details Saved successfully.");
                }
                else
                {
                    DependencyService.Get<IMessage>().ShortAlert("Details not saved");
                }
            }
            catch (Exception)
            {
                DependencyService.Get<IMessage>().ShortAlert("Details not saved");
                isError = true;
            }
            activityIndicator.IsRunning = false;
            popup.IsVisible = false;
            return isError;
        }

        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap) { return; }
            isTap = true;
            // Replacing MainPage with a new shell discards this page's navigation stack.
            Application.Current.MainPage = new AppShell();
            isTap = false;
        }
    }

}
