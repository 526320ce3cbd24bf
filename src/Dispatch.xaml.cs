/*
 * Shows the dispatch bookings for this device. Each time the page appears, it starts two separate
 * requests that are not awaited: one reads a cart count to show or hide a badge, and the other
 * loads summary bookings of type D into a list or shows an empty message. The constructor shows
 * the loading overlay, and only the booking request hides it. The isTap flag is shared by the
 * three tap handlers so that a tap already in progress blocks the others. Back actions replace the
 * main page with the shell instead of popping the stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using GARSALIX.Models;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;


namespace GARSALIX.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Dispatch : ContentPage
	{

		/// <summary>
		/// Set while a handler is navigating; the Cart and list handlers clear it only after the
		/// pushed page's await finishes.
		/// </summary>
		private bool isTap;
		string cType;
		public Dispatch()
        {
            InitializeComponent();
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
        }

        protected override void OnAppearing()
        {

            GetCart();
            GetBooking();
            base.OnAppearing();
        }

        /// <summary>
        /// Because this is async void, any error is swallowed by the catch. The badge is hidden
        /// first, so a failed request, an empty row list or a missing CNT key leaves it hidden.
        /// </summary>
        private async void GetCart()
        {
            try
            {
                fcart.IsVisible = false;
                HttpClient httpClient = new HttpClient();
                var query = "unid=" + App.pDeviceId;

                Uri uri = new Uri(App.pUrl + "getCart.aspx?" + query);
                string response = await httpClient.GetStringAsync(uri);

                List<Dictionary<string, object>> rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);

                // Expects the first row to hold CNT. A non-numeric value, or one above 32767,
                // throws in short.Parse and falls to the catch.
                short cnt = short.Parse(rows[0]["CNT"].ToString());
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
            catch (Exception ex)
            {
              
            }
        }

        private async void GetBooking()
        {
            try
            {
                HttpClient httpClient = new HttpClient();
                var query = "unid=" + App.pDeviceId;
                query += "&type=D";
                query += "&option=summary";
                query += "&cnd=";

                Uri uri = new Uri(App.pUrl + "getBooking.aspx?" + query);
                string response = await httpClient.GetStringAsync(uri);

                List<OrderDet> orders = JsonConvert.DeserializeObject<List<OrderDet>>(response);
                if (orders.LongCount() != 0)
                {
                    lstBook.ItemsSource = orders;
                    lstBook.IsVisible = true;
                    nocart.IsVisible = false;
                }
                else
                {
                    lstBook.IsVisible = false;
                    nocart.IsVisible = true;
                }

            }
            catch (Exception ex)
            {
               
            }
            // Runs after the catch, so the overlay clears whether the booking load succeeded or
            // failed.
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }

        private void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            GoBack();
            // GoBack is synchronous, so the flag is cleared right after the main page is swapped.
            isTap = false;
        }
        private void GoBack()
        {
            Application.Current.MainPage = new AppShell();
        }


        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            await Navigation.PushAsync(new Cart(), false);
            isTap = false;

        }

        
        private async void LstBook_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            OrderDet tappedItem = e.Item as OrderDet;
            await Navigation.PushAsync(new DispatchDetail((int)tappedItem.ORDNO));
            isTap = false;
        }

         /// <summary>
         /// Returning true consumes the hardware back press. The shell replaces this page in the
         /// same way GoBack does.
         /// </summary>
         protected override bool OnBackButtonPressed()
        {
            Application.Current.MainPage = new AppShell();
            return true;
        }
    }
}
