/*
 * Shows a "More" page with a cart badge, a fixed menu, a feedback overlay and sign-out, using GET
 * requests that take the device id and return JSON rows read as dictionaries. Each time the page
 * appears, the badge count is fetched again and the menu list is rebuilt. A menu tap opens another
 * page, shares a message fetched from the server, or shows the feedback overlay. The shared isTap
 * flag is used by the menu, the cart button and the back button to ignore a second tap while one
 * is still being handled.
 */
using GARSALIX.CustomControl;
using GARSALIX.Models;
using GARSALIX.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class More : ContentPage
    {
        public More()
        {
            InitializeComponent();
            // Android gets pAndroid_Version; any other platform gets the iOS value.
            version.Text = "Version : " + (Device.RuntimePlatform == "Android" ? App.pAndroid_Version : App.piOS_Version).ToString();
        }
        protected override void OnAppearing()
        {
            // GetCart is async void, so OnAppearing does not wait for it; the menu is set and the
            // base method runs before the count comes back, and the badge updates later.
            GetCart();
            GetMenu();
            base.OnAppearing();
        }
        private async void GetCart()
        {
            try
            {
                // Hiding the badge first means a failed request, which is swallowed below, leaves
                // it hidden instead of showing an old count.
                fcart.IsVisible = false;
                HttpClient client = new HttpClient();
                string pURL = App.pUrl + "/getCart.aspx?";
                pURL += "unid=" + App.pDeviceId;
                string pResult = await client.GetStringAsync(pURL);
                List<Dictionary<string, object>> pResultData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(pResult);
                // Reads CNT from the first row: "3" shows a badge of 3, while "0" hides it. A
                // non-numeric value, a value over 32767 or an empty list throws into the empty
                // catch, and the badge stays hidden.
                short cartCount = Int16.Parse(pResultData[0]["CNT"].ToString());
                if (cartCount != 0)
                {
                    cart.Text = cartCount.ToString();
                    fcart.IsVisible = true;
                }
                else
                    fcart.IsVisible = false;
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Set before a handler awaits navigation and cleared after it, so taps that arrive in
        /// between return early.
        /// </summary>
        bool isTap;
        private void GetMenu()
        {
            // Each CCODE must match a case in LstMenu_ItemTapped; a code with no case does nothing
            // when tapped.
            var tabMenu = new List<Tables>
            {
                new Tables { CCODE = 1, NAME = "About Us", PRD_IMAGE = "aboutus.png" },
                new Tables { CCODE = 2, NAME = "My Cart", PRD_IMAGE = "cart.png" },
                new Tables { CCODE = 3, NAME = "Manage Profile", PRD_IMAGE = "profile.png" },
                new Tables { CCODE = 4, NAME = "Contact", PRD_IMAGE = "contact.png" },
                new Tables { CCODE = 5, NAME = "Share this App", PRD_IMAGE = "share.png" },
                new Tables { CCODE = 6, NAME = "Send Feedback", PRD_IMAGE = "feedback.png" },
                new Tables { CCODE = 7, NAME = "Terms & Condition", PRD_IMAGE = "terms.png" },
            };
            lstMenu.ItemsSource = tabMenu;
        }
        private async void LstMenu_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            Tables obj = (Tables)e.Item;
            switch (obj.CCODE)
            {
                case 1:
                    // About Us and Terms & Condition open the same page, with "A" and "T" as the
                    // argument.
                    await Shell.Current.Navigation.PushAsync(new About_TC("A"), false);
                    break;
                case 2:
                    await Shell.Current.Navigation.PushAsync(new Cart(), false);
                    break;
                case 3:
                    await Shell.Current.Navigation.PushAsync(new ChangeProfile(), false);
                    break;
                case 4:
                    await Shell.Current.Navigation.PushAsync(new ContactUS(), false);
                    break;
                case 5:
                    try
                    {
                        HttpClient client = new HttpClient();
                        string pURL = App.pUrl + "/ShareMsg.aspx?";
                        pURL += "unid=" + App.pDeviceId;
                        string pResult = await client.GetStringAsync(pURL);
                        List<Dictionary<string, object>> pResultData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(pResult);
                        string msg = pResultData[0]["SHAREMSG"].ToString();
                        // Turns the literal two-character sequence backslash-n in the server text
                        // into real line breaks, so "Hi\nThere" becomes two lines.
                        msg = msg.Replace("\\n", Environment.NewLine);
                        var shareRequest = new ShareTextRequest
                        {
                            Title = "Share " + App.pAppName,
                            Subject = "Share " + App.pAppName,
                            Text = msg
                        };
                        await Share.RequestAsync(shareRequest);
                        // Shown once the share sheet call returns; any exception from the request,
                        // parsing or sharing shows the retry alert instead.
                        DependencyService.Get<IMessage>().ShortAlert("Shared Successfully");
                    }
                    catch (Exception) { DependencyService.Get<IMessage>().ShortAlert("Please try again later"); }
                    break;
                case 6:
                    // Only shows the overlay and does not navigate, so isTap is cleared again at
                    // once.
                    sendfdbk.IsVisible = true;
                    break;
                case 7:
                    await Shell.Current.Navigation.PushAsync(new About_TC("T"), false);
                    break;
            }
            isTap = false;
        }
        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            // Pushes through this page's own Navigation, while the menu pushes through
            // Shell.Current.Navigation.
            await Navigation.PushAsync(new Cart(), false);
            isTap = false;
        }
        protected override bool OnBackButtonPressed()
        {
            // A back press first closes an open feedback overlay. Otherwise it replaces the main
            // page with a new AppShell. Both paths return true, so the platform's own back
            // handling does not run.
            if (sendfdbk.IsVisible)
            {
                sendfdbk.IsVisible = false;
            }
            else
            {
                if (isTap)
                    return true;
                isTap = true;
                Application.Current.MainPage = new AppShell();
                isTap = false;
            }
            return true;
        }
        private async void SendFeedback(object sender, EventArgs e)
        {
            // Only null or empty text is rejected; whitespace-only remarks are sent.
            if (String.IsNullOrEmpty(txtRemarks.Text))
            {
                DependencyService.Get<IMessage>().ShortAlert("Please enter some title / Description");
            }
            else
            {
                try
                {
                    HttpClient client = new HttpClient();
                    string pURL = App.pUrl + "//SaveFeedback.aspx?";
                    pURL += "unid=" + App.pDeviceId;
                    // Escaping keeps spaces, "&" or "=" in the remarks from breaking the query
                    // string.
                    pURL += "&remarks=" + Uri.EscapeDataString(txtRemarks.Text);
                    string pResult = await client.GetStringAsync(pURL);
                    List<Dictionary<string, object>> pResultData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(pResult);
                    // A result of 1 means saved and 2 means a server failure. Any other byte means
                    // not subscribed. A non-numeric value or one over 255 throws into the catch
                    // below.
                    byte status = Byte.Parse(pResultData[0]["result"].ToString());
                    switch (status)
                    {
                        case 1:
                            DependencyService.Get<IMessage>().ShortAlert("Thanks for your feedback.");
                            break;
                        case 2:
                            DependencyService.Get<IMessage>().ShortAlert("Sorry but due to some technical reasons we have not received your feedback. Please try again in some time.");
                            break;
                        default:
                            DependencyService.Get<IMessage>().ShortAlert("You are not subscribed with us.");
                            break;
                    }
                }
                catch (Exception)
                {
                    DependencyService.Get<IMessage>().ShortAlert("Sorry but due to some technical reasons we have not received your feedback. Please try again in some time.");
                    return;
                }
                // Placed after the catch, which returns when sending failed, so that the form and
                // its remarks stay open then. Empty remarks keep it open too.
                sendfdbk.IsVisible = false;
            }
        }
        private async void OnSignout(object sender, EventArgs e)
        {
            // DisplayAlert returns true for its accept button, which here is labelled "Cancel", so
            // false means the user chose "Ok".
            var selsignout = await DisplayAlert(App.pTitle, "Are you sure want to Signout?", "Cancel", "Ok");
            if (!selsignout)
                OnLogout();
        }
        private async void OnLogout()
        {
            try
            {
                HttpClient client = new HttpClient();
                string pURL = App.pUrl + "/Logout.aspx?unid=" + App.pDeviceId;
                string pResult = await client.GetStringAsync(pURL);
                List<Dictionary<string, object>> pResultData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(pResult);
                // Shows the server's message and then replaces the main page with MainPage. If the
                // request fails, the page stays as it is.
                DependencyService.Get<IMessage>().ShortAlert(pResultData[0]["message"].ToString());
                Application.Current.MainPage = new MainPage();
            }
            catch (Exception) { DependencyService.Get<IMessage>().ShortAlert("Please try again later"); }
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            // Hides the overlay without clearing txtRemarks, so the text is still there when the
            // overlay opens again.
            sendfdbk.IsVisible = false;
        }
    }
}
