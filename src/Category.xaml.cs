/*
 * A Xamarin.Forms page that loads top-level categories from a web endpoint, lets the user filter
 * them by search text, and shows a cart-count badge. Each time the page appears, GetCart and
 * GetCategory start without being awaited. GetCategory stores the rows with ORD 1 in _category,
 * and SearchText filters that list into lstCatg. The isTap flag is shared by the tap and click
 * handlers so that repeated taps during navigation are ignored.
 */
using GARSALIX.Models;
using GARSALIX.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Category : ContentPage
    {
        /// <summary>
        /// Set before an awaited navigation and cleared after it, so a second tap while a page is
        /// being pushed returns early.
        /// </summary>
        private bool isTap;
        /// <summary>
        /// Null until GetCategory succeeds, so a search before then throws inside SearchText's try
        /// and its message is shown in an alert.
        /// </summary>
        private IList<Tables> _category;
        private int cCode;
        public Category()
        {
            InitializeComponent();
            // The Properties indexer throws if the username key was never stored.
            Title = Application.Current.Properties[App.pAppName + "_username"].ToString();
            title1.Text = Application.Current.Properties[App.pAppName + "_username"].ToString();
            this.popup.IsVisible = true;
            activityIndicator.IsRunning = true;
        }

        public Category(string code)
        {
            InitializeComponent();
            // Expects "number`!~title", for example "12`!~Shoes" gives cCode 12 and title "Shoes";
            // a non-numeric first part makes int.Parse throw, and a missing separator makes c[1]
            // throw.
            string[] c = code.Split(new string[] { "`!~" }, StringSplitOptions.None);
            cCode = int.Parse(c[0]);
            Title = c[1];
            title1.Text = c[1];
            this.popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            GetCategory();
        }

        protected override void OnAppearing()
        {
            // Both calls are async void and are not awaited, and they run on every appearance, so
            // the badge is refreshed after returning from the cart.
            GetCart();
            GetCategory();
            base.OnAppearing();
        }
        private async void GetCart()
        {
            try
            {
                // The badge is hidden first, so it stays hidden if the request or parsing fails.
                this.fcart.IsVisible = false;
                HttpClient client = new HttpClient();
                string myUri = "unid=" + App.pDeviceId;
                string result = await client.GetStringAsync(App.pUrl + "getCart.aspx?" + myUri);
                var o = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(result);
                // Reads CNT from the first row; an empty array throws, and the catch below
                // swallows it.
                var cnt = short.Parse(o[0]["CNT"].ToString());
                if (cnt != 0)
                {
                    this.cart.Text = cnt.ToString();
                    this.fcart.IsVisible = true;
                }
                else
                {
                    this.fcart.IsVisible = false;
                }
            }
            catch (Exception)
            {
            }
        }
        private async void GetCategory()
        {
            try
            {
                HttpClient client = new HttpClient();
                string myUri = "unid=" + App.pDeviceId;
                myUri += "&ntype=I";
                string result = await client.GetStringAsync(App.pUrl + "getCategory.aspx?" + myUri);
                var o = JsonConvert.DeserializeObject<List<Tables>>(result);
                // Only rows with ORD equal to 1 are listed, and searches filter only these rows.
                _category = o.Where(c => c.ORD == 1).ToList();
                lstCatg.ItemsSource = _category;
            }
            catch (Exception)
            {
            }
            // Placed after the try/catch so the loading popup closes even when the request fails.
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchText(e.NewTextValue);
        }
        public async void SearchText(string searchText = null)
        {
            try
            {
                List<Tables> categories;
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    // Both sides are upper-cased, so the match ignores case: "sho" matches
                    // "Shoes".
                    categories = _category.Where(c => c.CATEGORY.ToUpper().Contains(searchText.ToUpper())).ToList();
                }
                else
                {
                    categories = _category.ToList();
                }
                lstCatg.ItemsSource = categories;
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
        }
        private async void LstCatg_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap == true) return;
            isTap = true;
            Tables t = e.Item as Tables;
            // Items with ORD 0 do nothing; otherwise the code and name are joined with the same
            // "`!~" separator the string constructor splits on.
            if (t.ORD != 0)
            {
                await Shell.Current.Navigation.PushAsync(new SubCatg(t.CCODE.ToString() + "`!~" + t.CATEGORY, false));
            }
            isTap = false;
        }
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Returning true below consumes the back press at once, while this dialog decides
                // later whether to exit.
                var action = await DisplayAlert(App.pTitle, "Do you want to exit?", "Yes", "No");
                if (action == true)
                {
                    // The null-conditional means nothing happens if no platform implementation is
                    // registered.
                    DependencyService.Get<ICloseApplication>()?.closeApplication();
                }
            });
            return true;
        }
        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap == true) return;
            isTap = true;
            await Navigation.PushAsync(new Cart(), false);
            isTap = false;
        }
        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap == true) return;
            isTap = true;
            // Replaces the root page, which discards the current navigation stack.
            Application.Current.MainPage = new AppShell();
            isTap = false;
        }
    }
}
