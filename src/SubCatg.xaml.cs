/*
 * Sub-category list for one category. The constructor takes the category code and title joined by
 * a separator. Each appearance reloads the cart badge and the list from the server, the search box
 * filters the loaded list, and a tap opens the products of the chosen entry. A shared isTap flag
 * lets only one navigation run at a time.
 */
using GARSALIX.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubCatg : ContentPage
    {
        private bool isTap;
        /// <summary>
        /// Holds the full list as last loaded; filtering never changes it, so clearing the search
        /// restores every row.
        /// </summary>
        private IList<Tables> _subcatg;
        private string cCode;
        private bool cModal;

        public SubCatg(string code, bool modal)
        {
            InitializeComponent();
            // code must contain the separator: "12`!~Shirts" gives code 12 and title Shirts, and
            // without the separator c[1] throws.
            string[] c = code.Split(new string[] { "`!~" }, StringSplitOptions.None);
            cCode = c[0];
            Title = c[1];
            title1.Text = c[1];
            cModal = modal;
            this.popup.IsVisible = true;
            activityIndicator.IsRunning = true;
        }

        protected override void OnAppearing()
        {
            GetCart();
            GetSubCatg();
            base.OnAppearing();
        }
        private async void GetCart()
        {
            try
            {
                // The badge is hidden first, so a failed request or parse leaves it hidden rather
                // than showing an old count.
                this.fcart.IsVisible = false;
                HttpClient client = new HttpClient();
                string result = await client.GetStringAsync(App.pUrl + "getCart.aspx?unid=" + App.pDeviceId);
                var o = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(result);
                // Only the first row's CNT is read, and a zero count keeps the badge hidden.
                var cnt = short.Parse(o[0]["CNT"].ToString());
                this.cart.Text = cnt.ToString();
                this.fcart.IsVisible = cnt != 0;
            }
            catch (Exception)
            {
            }
        }
        private async void GetSubCatg()
        {
            try
            {
                HttpClient client = new HttpClient();
                string myUri = "unid=" + App.pDeviceId + "&catg=" + cCode;
                string result = await client.GetStringAsync(App.pUrl + "getSubCatg.aspx?" + myUri);
                _subcatg = JsonConvert.DeserializeObject<List<Tables>>(result);
                lstSubCatg.ItemsSource = _subcatg;
            }
            catch (Exception)
            {
            }
            // Runs after the try, so the busy popup clears whether the load succeeded or failed.
            popup.IsVisible = false;
            activityIndicator.IsRunning = false;
        }
        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (_subcatg == null) return;
            var searchText = e.NewTextValue;
            // Matching on CATEGORY ignores case through ToUpper, and each result is a new list, so
            // the list view gets a fresh source.
            lstSubCatg.ItemsSource = string.IsNullOrWhiteSpace(searchText) ? _subcatg.ToList()
                : _subcatg.Where(c => c.CATEGORY.ToUpper().Contains(searchText.ToUpper())).ToList();
        }
        private async void LstSubCatg_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap == true) return;
            isTap = true;
            Tables t = e.Item as Tables;
            await Navigation.PushAsync(new Product(t.CCODE.ToString() + "`!~" + t.CATEGORY, "I", cModal));
            isTap = false;
        }
        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap == true) return;
            isTap = true;
            await Navigation.PushAsync(new Cart(), false);
            isTap = false;
        }
    }
}
