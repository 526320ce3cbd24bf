/*
 * Shows the device's bookings and a cart badge, both fetched from a web service each time the page
 * appears. OnAppearing starts two requests keyed by App.pDeviceId, and neither is awaited. The
 * loading popup shown by the constructors is hidden only when the booking request finishes.
 * Tapping a booking or the cart pushes another page, while back replaces the main page with
 * AppShell. A shared isTap flag drops repeat taps while a navigation runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using GARSALIX.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Booking : ContentPage
    {
        /// <summary>
        /// Set before navigating and cleared after, so a second tap during an awaited push returns
        /// early.
        /// </summary>
        bool isTap = false;

        /// <summary>
        /// "C" selects custom orders; any other value, including null from the parameterless
        /// constructor, requests type "O".
        /// </summary>
        string cType;

        public Booking()
        {
            InitializeComponent();

            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
        }

        public Booking(string rType)
        {
            InitializeComponent();
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;

            cType = rType;

            title1.Text = cType == "C" ? "Custom Order Booking": "Booking";
        }



        protected override void OnAppearing()
        {
            // Both methods are async void, so they run concurrently and their exceptions never
            // reach OnAppearing.
            GetCart();
            GetBooking();
            base.OnAppearing();

        }

        private async void GetCart()
        {
            try
            {
                // Hidden first, so a failed request or a missing count leaves the badge hidden.
                fcart.IsVisible = false;
                HttpClient client = new HttpClient();
                var str = "unid=" + App.pDeviceId;

                var json = await client.GetStringAsync(App.pUrl + "getCart.aspx?" + str);

                List<Dictionary<String, Object>> arrList = JsonConvert.DeserializeObject<List<Dictionary<String, Object>>>(json);
                // Expects a first row with a numeric CNT; otherwise the exception is swallowed by
                // the empty catch.
                var cnt = Int16.Parse(arrList[0]["CNT"].ToString());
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
            catch (Exception e1)
            { }
        }

        private async void GetBooking()
        {
            try
            {
                HttpClient client = new HttpClient();
                var str = "unid=" + App.pDeviceId;
                str += "&type=" + (cType == "C" ? "C" : "O");

                str += "&option=summary";
                // The condition parameter is always sent empty.
                str += "&cnd=";

                var url = App.pUrl + "getBooking.aspx?" + str;
                var json = await client.GetStringAsync(url);

                List<OrderDet> arrList = JsonConvert.DeserializeObject<List<OrderDet>>(json);
                if (arrList.LongCount() != 0)
                {
                    lstBook.ItemsSource = arrList;
                    lstBook.IsVisible = true;
                    nocart.IsVisible = false;
                }
                else
                {
                    lstBook.IsVisible = false;
                    nocart.IsVisible = true;
                }
            }
            catch (Exception e2)
            {
                // Errors become an alert, and finally still hides the popup.
                await DisplayAlert(App.pTitle, e2.Message, "Ok");
            }
            finally
            {
                popup.IsVisible = false;
                activityIndicator.IsRunning = false;
            }
        }


        void Back_Tapped(System.Object sender, System.EventArgs e)
        {
            if (isTap)
                return;

            isTap = true;

            GoBack();
            // GoBack is synchronous, so the flag clears at once.
            isTap = false;
        }

        void GoBack()
        {
            Application.Current.MainPage = new AppShell();
        }

        async void Cart_Clicked(System.Object sender, System.EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            await Navigation.PushAsync(new Cart(), false);
            isTap = false;

        }


        async void LstBook_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap)
                return;

            isTap = true;
            OrderDet od = e.Item as OrderDet;
            // The tapped row's ORDNO, cast to int, identifies the booking to open.
            await Navigation.PushAsync(new BookDetail((int)od.ORDNO));
            isTap = false;

        }

        protected override bool OnBackButtonPressed()
        {
            Application.Current.MainPage = new AppShell();
            // Returning true marks the press handled, so the default back navigation does not also
            // run.
            return true;
        }

    }
}
