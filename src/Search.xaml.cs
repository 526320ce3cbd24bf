/*
 * Searches products on a remote server, shows the matches in a list under one heading and keeps a
 * cart-count badge current. Each time the page appears, GetCart asks the server for this device's
 * cart count and shows the badge only when the count is non-zero. The search button sends the
 * escaped text and fills the list or shows the no-results view. Tapping a result builds image
 * lists for every result and opens a detail page. Both navigation handlers share the isTap flag,
 * so taps made while a page push is in progress are ignored.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using GARSALIX.Models;
using Newtonsoft.Json;
using System.Linq;

namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Search : ContentPage
    {
        /// <summary>
        /// Set while a page push is running, so that repeated taps on the cart or on a list item do
        /// not push duplicate pages.
        /// </summary>
        bool isTap = false;

        public Search()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            GetCart();

            base.OnAppearing();
        }

        async void GetCart()
        {
            try
            {
                // Hidden before the request so that, if the call or parsing throws, the empty
                // catch leaves the badge hidden.
                fcart.IsVisible = false;

                HttpClient httpClient = new HttpClient();

                string REQUEST_PARAMETERS = "unid=" + App.pDeviceId;

                var uri = new Uri(App.pUrl + "getCart.aspx?" + REQUEST_PARAMETERS);
                var response = await httpClient.GetStringAsync(uri);

                // The response is read as a JSON array whose first object holds CNT, so
                // [{"CNT":3}] gives 3. An empty array or a value outside the short range throws
                // and ends in the catch.
                var cnt = short.Parse(JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response)[0]["CNT"].ToString());

                if (cnt != 0)
                {
                    cart.Text = cnt.ToString();

                    fcart.IsVisible = true;
                }
                else {
                    fcart.IsVisible = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        async void Button_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // Empty or whitespace-only input stops here, before any request is sent, and puts
                // the focus back in the search box.
                if (string.IsNullOrWhiteSpace(searchText.Text))
                {
                    await DisplayAlert(App.pTitle, "Please enter Search Text.", "Ok");
                    searchText.Focus();

                    return;
                }

                // The popup and spinner stay up until the success path or the catch hides them
                // again.
                popup.IsVisible = true;
                activityIndicator.IsRunning = true;

                HttpClient httpClient = new HttpClient();

                string REQUEST_PARAMETERS = "unid=" + App.pDeviceId;
                REQUEST_PARAMETERS += "&type=M";
                // Escaping stops characters such as spaces or & in the search text from breaking
                // the query string.
                REQUEST_PARAMETERS += "&cnd=" + Uri.EscapeDataString(searchText.Text);

                var uri = new Uri(App.pUrl + "Miscsearch.aspx?" + REQUEST_PARAMETERS);
                var response = await httpClient.GetStringAsync(uri);

                List<ProductDet> productDet= JsonConvert.DeserializeObject<List<ProductDet>>(response);

                if (productDet.LongCount() == 0)
                {
                    lstProduct.IsVisible = false;
                    nodet.IsVisible = true;
                }
                else {

                    // All results go into one group headed "Products", which is the shape the tap
                    // handler expects to read back.
                    List<ProductDetGrp> grp = new List<ProductDetGrp>();

                    if (productDet.Count != 0)
                    {
                        var p = new ProductDetGrp();
                        p.Heading = "Products";
                        foreach (var p1 in productDet)
                        {
                            p.Add(p1);
                        }
                        grp.Add(p);
                    }
                    lstProduct.ItemsSource = grp;

                    lstProduct.IsVisible = true;
                    nodet.IsVisible = false;
                }

                popup.IsVisible = false;
                activityIndicator.IsRunning = false;
            }
            catch (Exception ex)
            {
                popup.IsVisible = false;
                activityIndicator.IsRunning = false;
                await DisplayAlert(App.pTitle, ex.Message, "Ok");
            }
        }

        async void Cart_Clicked(object sender, System.EventArgs e)
        {
            if (isTap) return;

            isTap = true;

            await Navigation.PushAsync(new Cart(),false);

            isTap = false;
        }

        async void LstProduct_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (isTap) return;

            isTap = true;

            var tapped = e.Item as ProductDet;

            // Takes the first group, the only one the search creates, so every search result, and
            // not just the tapped item, is passed to the detail page.
            var products = (lstProduct.ItemsSource as List<ProductDetGrp>).ElementAt(0).detail;

            foreach (var p1 in products)
            {
                // The main image always comes first, then IMG1 to IMG3 only where the matching
                // IMGYESNO flag is non-zero, with codes suffixed _1 to _3. Flags 1, 0, 1 give
                // codes X, X_1 and X_3.
                var listImg = new List<PrdImg>();

                listImg.Add(new PrdImg
                {
                    PRD_IMG = p1.IMG,
                    PRD_CODE = p1.PRD_CODE,
                    PRD_CODE1 = p1.PRD_CODE
                });

                if (p1.IMGYESNO1 != 0)
                {
                    listImg.Add(new PrdImg
                    {
                        PRD_IMG = p1.IMG1,
                        PRD_CODE = p1.PRD_CODE + "_1"
                    });
                }

                if (p1.IMGYESNO2 != 0)
                {
                    listImg.Add(new PrdImg
                    {
                        PRD_IMG = p1.IMG2,
                        PRD_CODE = p1.PRD_CODE + "_2"
                    });
                }

                if (p1.IMGYESNO3 != 0)
                {
                    listImg.Add(new PrdImg
                    {
                        PRD_IMG = p1.IMG3,
                        PRD_CODE = p1.PRD_CODE + "_3"
                    });
                }

                p1.PIMG = listImg;
            }

            var page = new PDetail(tapped.PRD_CODE, tapped.PRD_NAME, tapped.SUBCATG, products, false, "");

            await Shell.Current.Navigation.PushAsync(page,false);
            
            isTap = false;
        }

        protected override bool OnBackButtonPressed()
        {
            // Instead of popping the page, replaces the whole main page with a new AppShell.
            // Returning true tells the platform the press was handled.
            Application.Current.MainPage = new AppShell();

            return true;
        }
    }
}
