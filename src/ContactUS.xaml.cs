/*
 * Contact page that, each time it appears, shows a busy overlay and starts two unawaited server
 * requests keyed by App.pDeviceId: one sets the cart badge and the other fills the company contact
 * labels and stores the call numbers. Only the contact request hides the overlay, on success or
 * failure. Navigation handlers share one tap flag so repeated taps are ignored while a navigation
 * is awaited. Call, email, WhatsApp and payment taps hand off to Xamarin.Essentials, and their
 * errors are swallowed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactUS : ContentPage
    {
        /// <summary>
        /// Set before a navigation await and cleared after it, so a second tap during a push or pop
        /// returns early.
        /// </summary>
        bool isTap = false;

        /// <summary>
        /// Comma-separated numbers from the server, split into action sheet choices when the call
        /// label is tapped.
        /// </summary>
        string callno;
        string[] paymentlink;

        public ContactUS()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;

            // Both are async void, so they run concurrently and OnAppearing continues before
            // either response arrives.
            GetCart();
            GetData();

            base.OnAppearing();
        }

        async void GetCart()
        {
            try
            {
                // Hidden first so any failure below, such as an empty list or a CNT that is not a
                // number, leaves the badge hidden.
                fcart.IsVisible = false;

                var client = new HttpClient();

                string param = "unid=" + App.pDeviceId;

                var response = await client.GetStringAsync(App.pUrl + "getCart.aspx?" + param);

                var lst = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);

                // For example, a CNT of "3" parses to 3 and the badge shows "3"; a value above the
                // range of a short throws and is caught.
                var cnt = short.Parse(lst[0]["CNT"].ToString());

                if (cnt != 0)
                {
                    cart.Text = cnt.ToString();
                    fcart.IsVisible = true;
                }
                else
                {
                    fcart.IsVisible = false;
                }

            }
            catch (Exception e)
            {

            }
        }

        async void GetData()
        {
            try
            {
                var client = new HttpClient();

                var response = await client.GetStringAsync(App.pUrl + "getCDet.aspx?unid=" + App.pDeviceId);

                var lst = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);

                compname.Text = lst[0]["COMPNAME"].ToString();
                addr.Text = lst[0]["CONTACT"].ToString();
                mobno.Text = lst[0]["TELNO1"].ToString();
                email.Text = lst[0]["EMAIL"].ToString();
                callno = lst[0]["CALLNO"].ToString();

                // The overlay is hidden in both branches so a failed request does not leave the
                // page blocked.
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;
            }
            catch (Exception ex)
            {
                activityIndicator.IsRunning = false;
                popup.IsVisible = false;
            }
        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap) return;
            isTap = true;

            await Navigation.PushAsync(new Cart(), false);

            isTap = false;
        }

        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap) return;
            isTap = true;

            await Navigation.PopAsync();

            isTap = false;
        }

        private async void OnCall_Tapped(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(callno))
            {
                // For example, "111,222" gives two choices in the sheet.
                string[] arr = callno.Split(',');

                var action = await DisplayActionSheet("Call", "Cancel", null, arr);

                // Excludes an empty result as well as the cancel button's own text, so only a
                // chosen number is dialled.
                if (!string.IsNullOrWhiteSpace(action) && action != "Cancel")
                {
                    try
                    {
                        PhoneDialer.Open(action);
                    }
                    catch (ArgumentNullException)
                    {
                    }
                    catch (FeatureNotSupportedException)
                    {
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
        }

        private async void OnEmail_Tapped(object sender, EventArgs e)
        {
            try
            {
                var message = new EmailMessage
                {
                    To = new List<string> { email.Text },
                };
                await Email.ComposeAsync(message);
            }
            catch (Exception ex)
            {

            }
        }

        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap) return;
            isTap = true;

            // Replacing the main page discards the current navigation stack rather than popping
            // it.
            Application.Current.MainPage = new AppShell();

            isTap = false;
        }

        async void OnPayment(object sender, EventArgs e)
        {
            try
            {
                var layout = (Xamarin.Forms.StackLayout)sender;

                // The payment index comes from the first gesture recognizer's CommandParameter on
                // the tapped layout.
                var tap = layout.GestureRecognizers[0] as TapGestureRecognizer;

                byte i = 0;

                // If parsing fails, for example for text or a value outside 0–255, i stays 0 and
                // the first link is used.
                byte.TryParse(tap.CommandParameter.ToString(), out i);

                var link = paymentlink[i];

                var options = new BrowserLaunchOptions
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                    PreferredToolbarColor = Color.AliceBlue,
                    PreferredControlColor = Color.Violet
                };

                await Browser.OpenAsync(link, options);
            }
            catch (Exception ex)
            {

            }
        }

        private async void OnWhatsapp_Tapped(object sender, EventArgs e)
        {
            try
            {
                var client = new HttpClient();

                // Fetches the WhatsApp number fresh on each tap instead of using the contact data
                // loaded on appearing.
                var response = await client.GetStringAsync(App.pUrl + "GetDetails.aspx?type=N");

                var lst = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);

                // The fixed prefix "91" is added before SMSNO to build the phone parameter of the
                // whatsapp URI.
                await Launcher.OpenAsync(new Uri("whatsapp://send?phone=" + "91" + lst[0]["SMSNO"].ToString()));
            }
            catch (Exception ex)
            {
            }
        }
    }
}
