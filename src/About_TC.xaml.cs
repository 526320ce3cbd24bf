/*
 * Shows either the About Us or the Terms & Conditions text loaded from the server, along with a
 * badge for the cart count. Each time the page appears it requests this device's cart count and
 * the page content. Both replies are JSON arrays of dictionaries, and only the first row is read.
 * A shared tap flag stops the cart, back and home handlers from starting overlapping navigation.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About_TC : ContentPage
    {
        /// <summary>
        /// "A" selects About Us; any other value, including null from the parameterless
        /// constructor, selects Terms &amp; Conditions.
        /// </summary>
        string cType;
        bool isTap;
        public About_TC()
        {
            InitializeComponent();
        }
        public About_TC(string type)
        {
            InitializeComponent();
            cType = type;
            // This is a provisional title that GetData overwrites with the server's SUBJECT.
            title1.Text = type == "A" ? "About Us" : "Terms & Condition";
        }
        protected override void OnAppearing()
        {
            // Both calls are async void and are not awaited, so the two requests run concurrently.
            GetCart();
            GetData();
            base.OnAppearing();
        }
        private async void GetCart()
        {
            try
            {
                // The badge is hidden first, and any failure below is swallowed, so a failed
                // request leaves it hidden.
                fcart.IsVisible = false;
                HttpClient client = new HttpClient();
                string parms = "unid="+App.pDeviceId;
                var response = await client.GetStringAsync(App.pUrl + "getCart.aspx?" + parms);
                List<Dictionary<string, object>> list = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                // For example, a reply of [{"CNT":"3"}] shows the badge with "3".
                int CNT = Int16.Parse(list[0]["CNT"].ToString());
                if (CNT != 0)
                {
                    cart.Text = CNT.ToString();
                    fcart.IsVisible = true;

                }
                else
                {
                    fcart.IsVisible = false;
                }

            }
            catch (Exception ex)
            {

            }
        }
        private async void GetData()
        {
            try
            {
                HttpClient client = new HttpClient();
                // If cType is "A" this requests AboutUs.aspx?; otherwise it requests TC.aspx?.
                var response = await client.GetStringAsync(App.pUrl + (cType == "A"?"AboutUs":"TC") +".aspx?");
                List<Dictionary<string, object>> list = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                title1.Text = list[0]["SUBJECT"].ToString();
                detail.Text = list[0]["MSG"].ToString();

            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap == true)
            {
                return;
            }
            // The flag stays set until navigation finishes, so a second tap during the transition
            // is ignored.
            isTap = true;
            await Navigation.PushAsync(new Cart(), false);
            isTap = false;
        }
        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap == true)
            {
                return;
            }
            isTap = true;
            await Navigation.PopAsync();
            isTap = false;
        }
        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap == true)
            {
                return;
            }
            isTap = true;
            // This replaces the whole main page with a new shell, discarding the current
            // navigation stack.
            App.Current.MainPage = new AppShell();
            isTap = false;
        }
    }
}
