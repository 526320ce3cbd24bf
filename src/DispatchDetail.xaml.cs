/*
 * Shows the detail lines of one dispatch order, fetched from a web service, with a header built
 * from the first line and a cart count badge. Each time the page appears it starts two requests
 * without awaiting them. One reads the cart count for this device and shows or hides the badge.
 * The other fills the list, builds the header and hides the loading popup that the order-number
 * constructor opened. A shared isTap flag ignores repeated taps on navigation buttons while one is
 * being handled.
 */
using System;
using System.Collections.Generic;
using GARSALIX.Models;
using Newtonsoft.Json;
using System.Net.Http;
using System.Linq;
using Xamarin.Forms;
using FFImageLoading.Forms;

namespace GARSALIX.Views
{
    public partial class DispatchDetail : ContentPage
    {
        /// <summary>
        /// Set while a tap-triggered navigation is being handled, so further taps return early
        /// until it is cleared.
        /// </summary>
        bool isTap = false;
        /// <summary>
        /// Order number from the second constructor, sent as the cnd parameter; it stays 0 when the
        /// parameterless constructor is used.
        /// </summary>
        int cOrd;
        public DispatchDetail()
        {
            InitializeComponent();

            Shell.SetBackButtonBehavior(this, new BackButtonBehavior
            {
                Command = new Command(GoBack)
            });
        }

        public DispatchDetail(int rorder)
        {
            InitializeComponent();
            this.Title = "Order No : " + rorder;
            title1.Text = "Order No : " + rorder;
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            cOrd = rorder;

            Shell.SetBackButtonBehavior(this, new BackButtonBehavior
            {
                Command = new Command(GoBack)
            });
        }

        protected override void OnAppearing()
        {
            // Both methods are async void, so they run concurrently and OnAppearing returns before
            // either finishes. They run again whenever the page reappears, for example after
            // coming back from the cart.
            GetCart();
            GetBooking();
            base.OnAppearing();
        }

        async void GetCart()
        {
            try
            {
                fcart.IsVisible = false;

                string sParam = "unid=" + App.pDeviceId;

                HttpClient client = new HttpClient();
                var responseString = await client.GetStringAsync(App.pUrl + "getCart.aspx?" + sParam);

                List<Dictionary<string, object>> objs = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(responseString);

                // Expects a list whose first object has a CNT field. A missing, non-numeric or
                // out-of-Int16-range value throws, the empty catch swallows it, and the badge
                // stays hidden.
                int cnt = Int16.Parse(objs[0]["CNT"].ToString());

                cart.Text = cnt.ToString();

                if (cnt != 0)
                    fcart.IsVisible = true;
                else
                    fcart.IsVisible = false;
            }
            catch (Exception)
            {
            }
        }

        async void GetBooking()
        {
            try
            {
                HttpClient client = new HttpClient();

                var sParam = "unid=" + App.pDeviceId;
                sParam = sParam + "&type=D";
                sParam = sParam + "&option=details";
                // For order 125 the query ends with type=D&option=details&cnd=125.
                sParam = sParam + "&cnd=" + cOrd;

                var responseString = await client.GetStringAsync(App.pUrl + "getBooking.aspx?" + sParam);

                List<OrderDet> lines = JsonConvert.DeserializeObject<List<OrderDet>>(responseString);
                lstBook.ItemsSource = lines;

                // The bill date and header come only from the first line; an empty list leaves
                // them unchanged.
                if (lines.Count != 0)
                {
                    OrderDet o = lines.ElementAt(0);
                    billdate.Text = o.BILLDATE;

                    string headerText = "A/c Name : " + o.PAR_NAME;

                    // Each optional field adds its own line only when it has non-blank text. If
                    // only LRNO is "7", the header has two lines: the account name and "LR. No. :
                    // 7".
                    if (!string.IsNullOrWhiteSpace(o.OF1))
                    {
                        headerText = headerText + Environment.NewLine + "TRF : " + o.OF1;
                    }

                    if (!string.IsNullOrWhiteSpace(o.OF2))
                    {
                        headerText = headerText + Environment.NewLine + "MARKA : " + o.OF2;
                    }

                    if (!string.IsNullOrWhiteSpace(o.LRNO))
                    {
                        headerText = headerText + Environment.NewLine + "LR. No. : " + o.LRNO;
                    }

                    if (!string.IsNullOrWhiteSpace(o.DISPATCHDET))
                    {
                        headerText = headerText + Environment.NewLine + "Dispatch : " + o.DISPATCHDET;
                    }

                    header.Text = headerText;
                }
            }
            catch (Exception ex)
            {
                // A network or parse failure shows its message and leaves the list unset.
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }

            // Runs after success and after the alert is dismissed, so the loading popup closes
            // either way.
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }

        async void Cart_Clicked(System.Object sender, System.EventArgs e)
        {
            if (isTap == true)
                return;

            isTap = true;
            // isTap is cleared only after the push completes, so taps during the transition are
            // ignored.
            await Navigation.PushAsync(new Cart(), false);
            isTap = false;
        }

        void Close_Clicked(System.Object sender, System.EventArgs e)
        {
            popup.IsVisible = false;
        }

        void Back_Tapped(System.Object sender, System.EventArgs e)
        {
            if (isTap == true)
                return;

            isTap = true;

            // GoBack is started without being awaited, so isTap is reset as soon as the pop
            // begins.
            GoBack();

            isTap = false;
        }

        async void GoBack()
        {
            await Navigation.PopAsync();
        }

        void Home_Clicked(System.Object sender, System.EventArgs e)
        {
            if (isTap == true)
                return;

            isTap = true;
            // Replacing the main page with a new shell discards the current navigation stack.
            App.Current.MainPage = new AppShell();
            isTap = false;
        }

        protected override bool OnBackButtonPressed()
        {
            GoBack();
            // Returning true stops the platform's default back handling and leaves the pop to
            // GoBack.
            return true;
        }
    }
}
