/*
 * Shows the details of one order: when the page appears it loads the device's cart count and the
 * order's lines from web endpoints under App.pUrl, filling a cart badge, a list and header labels.
 * The order number given to the constructor is kept in cOrd and sent as the cnd parameter. A
 * loading popup stays visible until the booking request finishes or fails. Navigation handlers
 * share the isTap flag to ignore repeat taps, and both back buttons lead to GoBack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using GARSALIX.Models;

using System.Net.Http;

namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookDetail : ContentPage
    {
        bool isTap;
        /// <summary>
        /// Order number sent to the server; it stays 0 when the parameterless constructor is used.
        /// </summary>
        int cOrd;

        public BookDetail()
        {
            InitializeComponent();
            this.SetValue(Shell.BackButtonBehaviorProperty, new BackButtonBehavior
            {
                Command = new Command(() =>
                {
                    GoBack();
                })
            });

        }


        public BookDetail(int rorder)
        {
            InitializeComponent();
            this.Title = "Order No : " + rorder.ToString();
            title1.Text = "Order No : " + rorder.ToString();
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            cOrd = rorder;
            this.SetValue(Shell.BackButtonBehaviorProperty, new BackButtonBehavior
            {
                Command = new Command(() =>
                {
                   GoBack();
                })
            });
        }

        protected override void OnAppearing()
        {
            // Both calls are async void, so they run concurrently, OnAppearing does not wait for
            // them, and they repeat each time the page reappears.
            GetCart();
            GetBooking();
            base.OnAppearing();
        }



        private async void GetCart()
        {
            try
            {

                fcart.IsVisible = false;
                var client = new HttpClient();
                string Param = "unid=" + App.pDeviceId;

                var content = await client.GetStringAsync(App.pUrl + "getCart.aspx?" + Param);

                List<Dictionary<string, object>> dataList = JsonConvert.DeserializeObject <List<Dictionary<string, object>>>(content);

                int cnt = Int16.Parse(dataList[0]["CNT"].ToString());
                cart.Text = cnt.ToString();
                if (cnt != 0)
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

        private async void GetBooking()
        {
            try
            {

              
                var client = new HttpClient();

                string Param = "unid=" + App.pDeviceId;
                Param = Param + "&type=O";
                Param = Param + "&option=details";
                // For order 42 the query becomes unid=<device id>&type=O&option=details&cnd=42.
                Param = Param + "&cnd=" + cOrd.ToString();

                var content = await client.GetStringAsync(App.pUrl + "getBooking.aspx?" + Param);

                List<OrderDet> dataList = JsonConvert.DeserializeObject<List<OrderDet>>(content);

                lstBook.ItemsSource = dataList;

                if (dataList.Count != 0)
                {
                    // The header labels are filled from the first row only.
                    OrderDet order = dataList.ElementAt(0);
                    username.Text = order.USERNAME;
                    billdate.Text = order.BILLDATE;

                }



            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }

            // Reached after success or after the error alert is dismissed, so the loading popup
            // closes either way.
            popup.IsVisible = false ;
            activityIndicator.IsRunning = false;

        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            await Navigation.PushAsync(new Cart(), false);
            // Cleared only after the Cart page push completes.
            isTap = false;
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            popup.IsVisible = false;

        }



        private void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            GoBack();
            isTap = false;
        }
        private async void GoBack()
        {
            await Navigation.PopAsync();

        }



        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            // Replaces the whole navigation stack with a new shell instead of popping pages.
            Application.Current.MainPage = new AppShell();
            isTap = false;
        }

        protected override bool OnBackButtonPressed()
        {
            GoBack();
            // Returning true marks the hardware back press as handled, so the default back action
            // does not run.
            return true;
        }
    }
}
