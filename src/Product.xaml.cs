/*
 * Shows the products of one subcategory, fetched as JSON from the server, and lets the user search
 * them, open one in detail, or go to the cart. The parameterised constructor shows a loading popup
 * and starts GetProduct without waiting; GetProduct fills _product, gives each item its image
 * list, binds the list and then hides the popup. SearchText filters _product into a new list.
 * OnAppearing refreshes the cart badge and scrolls back to the product whose code the tap handler
 * stored in App.pKey. The isTap flag is shared by every navigation handler.
 */
using GARSALIX.Models;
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
    public partial class Product : ContentPage
    {
        IList<ProductDet> _product;
        string cCode;
        string cType;
        public Product()
        {
            InitializeComponent();
            // Clears the shared key so that OnAppearing does not scroll to a product chosen on an
            // earlier page.
            App.pKey = "";
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior
            {
                Command = new Command(() => { GoBack(); })
            });
        }
        public Product(string code,string rType,bool rModal=false)
        {
            InitializeComponent();
            App.pKey = "";
            // The code argument carries the subcategory code and the page title joined by the
            // "`!~" separator. For example, "A12`!~Shirts" gives cCode "A12" and the title
            // "Shirts". If the separator is absent, reading c[1] throws.
            string[] c = code.Split(new string[] { "`!~" }, StringSplitOptions.None);
            cCode = c[0];
            this.Title = c[1];
            title1.Text = c[1];
            cType = rType;
            cModal = rModal;
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior
            {
                Command = new Command(() => { GoBack(); })
            });
            // Runs as async void, so the constructor returns while the request is still pending.
            // The popup stays visible until GetProduct finishes, whether it succeeds or fails.
            GetProduct();
        }

        private async void GoBack()
        {
            await Navigation.PopAsync();
        }
        private async void GetCart()
        {
            try
            {
                // Hides the badge first, so any failure below leaves it hidden, because the catch
                // block is empty.
                fcart.IsVisible = false;
                var client = new HttpClient();
                string query = "unid=" + App.pDeviceId;
                var content = await client.GetStringAsync(App.pUrl + "getCart.aspx?" + query);
                var rows = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(content);
                // The server returns a list of rows, and the count is read from the CNT field of
                // the first row. A zero count hides the badge.
                Int16 cnt = Int16.Parse(rows[0]["CNT"].ToString());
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
            catch (Exception)
            {

            }
        }

        protected override void OnAppearing()
        {
            GetCart();
            if (!string.IsNullOrWhiteSpace(App.pKey))
            {
                if (lstProduct.ItemsSource != null)
                {
                    // Takes the first product whose code matches the key set when a row was
                    // tapped. This lets the list return to that row when the detail page is
                    // popped.
                    var selected = _product.Where(c => c.PRD_CODE == App.pKey).ElementAt(0);
                    lstProduct.ScrollTo(selected, ScrollToPosition.MakeVisible, false);
                }
            }
            base.OnAppearing();
        }
        private async void GetProduct()
        {
            try
            {
                var client = new HttpClient();
                string query = "unid=" + App.pDeviceId;
                query += "&ntype=" + cType;
                query += "&subcatg=" + cCode;
                var content = await client.GetStringAsync(App.pUrl + "getPrdList.aspx?" + query);
                var products = JsonConvert.DeserializeObject<List<ProductDet>>(content);
                // _product keeps the full set of results for searching, while the list control is
                // bound to the same item objects through products.
                _product = new ObservableCollection<ProductDet>(products);
                foreach (var item in _product)
                {
                    List<PrdImg> images = new List<PrdImg>();
                    // The main image always comes first, and only it sets PRD_CODE1. Each extra
                    // image is added when its flag is nonzero and gets a suffixed code. For
                    // example, IMGYESNO1=1 with the other flags at 0 gives two images, coded "X"
                    // and "X_1".
                    images.Add(new PrdImg { PRD_IMG = item.IMG, PRD_CODE = item.PRD_CODE, PRD_CODE1 = item.PRD_CODE });
                    if (item.IMGYESNO1 != 0)
                    {
                        images.Add(new PrdImg { PRD_IMG = item.IMG1, PRD_CODE = item.PRD_CODE + "_1" });
                    }
                    if (item.IMGYESNO2 != 0)
                    {
                        images.Add(new PrdImg { PRD_IMG = item.IMG2, PRD_CODE = item.PRD_CODE + "_2" });
                    }
                    if (item.IMGYESNO3 != 0)
                    {
                        images.Add(new PrdImg { PRD_IMG = item.IMG3, PRD_CODE = item.PRD_CODE + "_3" });
                    }
                    item.PIMG = images;
                }
                lstProduct.ItemsSource = products;
            }
            catch (Exception ex)
            {
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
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
                List<ProductDet> found;
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    // Matching ignores case because both sides are upper-cased, so "shi" matches
                    // "T-SHIRT". A blank search restores the full list.
                    found = new List<ProductDet>(_product.Where(c => c.PRD_NAME.ToUpper().Contains(searchText.ToUpper())));
                }
                else
                {
                    found = new List<ProductDet>(_product);
                }
                lstProduct.ItemsSource = found;
            }
            catch (Exception ex)
            {
                await this.DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
        }

        /// <summary>
        /// Set while a navigation is being awaited, so that repeated taps on any handler are
        /// ignored until it completes.
        /// </summary>
        private bool isTap;
        private async void LstProduct_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            var product = e.Item as ProductDet;
            // Stored so that OnAppearing can scroll back to this product when the user returns.
            App.pKey = product.PRD_CODE;
            // The detail page receives the whole product collection along with the chosen code,
            // name and subcategory.
            await Shell.Current.Navigation.PushAsync(new PDetail(product.PRD_CODE,product.PRD_NAME,cCode,_product));
            isTap = false;
        }

        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            await Navigation.PushAsync(new Cart(),false);
            isTap = false;
        }

        bool cModal = false;
        private async void Back_Tapped(object sender, EventArgs e)
        {
            if (cModal)
            {
                if (isTap)
                    return;
                isTap = true;
                await Navigation.PopAsync();
                isTap = false;
            }
            else
            {
                if (isTap)
                    return;
                isTap = true;
                await Navigation.PopAsync();
                isTap = false;
            }
        }

        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap)
                return;
            isTap = true;
            // Replaces the app's root page with a new shell, which discards this navigation stack
            // instead of popping it.
            Application.Current.MainPage = new AppShell();
            isTap = false;
        }
    }
}
