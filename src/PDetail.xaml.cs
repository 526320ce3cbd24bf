/*
 * Shows a product carousel for one product list and lets the user view specifications, open single
 * pictures and add the current item to the server-side cart. A constructor stores the product
 * code, name and subcategory and calls GetProduct, which may attach a picture list to each
 * product, binds the list to the main carousel and selects the requested product. Card events keep
 * the title, App.pKey and the picture carousel in step with the shown product. The specification
 * and booking panels are overlays on the same page, and GoBack closes them before it leaves the
 * page. The cart badge is refreshed from the server when the page appears and after each booking
 * attempt.
 */
using GARSALIX.Models;
using GARSALIX.Services;
using Newtonsoft.Json;
using PanCardView.EventArgs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PDetail : ContentPage
    {
        /// <summary>
        /// Guard shared by the navigation handlers so that a second tap while a page push is
        /// awaited does nothing.
        /// </summary>
        private bool isTap = false;
        string prd_code;
        string prd_name;
        string subcatg;
        /// <summary>
        /// Product list behind the main carousel; SelectedIndex of cview is used as an index into
        /// it, so both must keep the same order.
        /// </summary>
        IList<ProductDet> _product;
        bool cModal = false;
        /// <summary>
        /// Shared client used only for the SaveCart request; the other requests create their own
        /// client.
        /// </summary>
        HttpClient _client = new HttpClient();
        /// <summary>
        /// When "N", each product that appears in the carousel is recorded in the "newarvpcode"
        /// property and its BACKCOLOR is cleared.
        /// </summary>
        string cType = "";

        #region Constructor
        /// <summary>
        /// Sets up only the back button; no product is loaded, so the carousel stays empty.
        /// </summary>
        public PDetail()
        {
            InitializeComponent();
            // Routes the Shell back button to GoBack so that an open overlay is closed instead of
            // the page being popped.
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior
            {
                Command = new Command(() =>
                {
                    GoBack();
                })
            });
        }
        public PDetail(string code, string name, string scatg)
        {
            InitializeComponent();
            prd_code = code;
            prd_name = name;
            subcatg = scatg;
            this.specification.IsVisible = false;
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior
            {
                Command = new Command(() =>
                {
                    GoBack();
                })
            });
            // With no product list given, _product is null here, so GetProduct binds null and
            // returns before selecting anything.
            GetProduct();
        }
        public PDetail(string code, string name, string scatg, IList<ProductDet> rProduct, bool rModal = false, string rType = "")
        {
            InitializeComponent();
            prd_code = code;
            prd_name = name;
            subcatg = scatg;
            this.specification.IsVisible = false;
            _product = rProduct;
            cModal = rModal;
            cType = rType;
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior
            {
                Command = new Command(() =>
                {
                    GoBack();
                })
            });
            // The empty search means the given list is bound as it is, so any picture lists must
            // already be on the products.
            GetProduct();
        }
        public PDetail(string code, string name, string scatg, string rSearch, bool rModal = false)
        {
            InitializeComponent();
            prd_code = code;
            prd_name = name;
            subcatg = scatg;
            this.specification.IsVisible = false;
            cModal = rModal;
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior
            {
                Command = new Command(() =>
                {
                    GoBack();
                })
            });
            // A non-empty search makes GetProduct build the picture list of each product in
            // _product.
            GetProduct(rSearch);
        }
        #endregion

        /// <summary>
        /// Closes the specification panel first, then the booking panel, and pops the page only
        /// when neither is visible, so one back press undoes one layer.
        /// </summary>
        private async void GoBack()
        {
            if (this.specification.IsVisible)
            {
                this.specification.IsVisible = false;
            }
            else if (this.booking.IsVisible)
            {
                this.booking.IsVisible = false;
            }
            else
            {
                await Navigation.PopAsync();
            }
        }
        /// <summary>
        /// Refreshes the cart badge each time the page comes back, for example after returning from
        /// the cart page.
        /// </summary>
        protected override void OnAppearing()
        {
            GetCart();
            base.OnAppearing();
        }

        #region Get Products
        /// <summary>
        /// Builds picture lists only when search has text; otherwise the products keep whatever
        /// PIMG they already carry.
        /// </summary>
        void GetProduct(string search = "")
        {
            if (!string.IsNullOrWhiteSpace(search))
            {
                try
                {
                    foreach (ProductDet p in _product)
                    {
                        List<PrdImg> images = new List<PrdImg>();
                        // The main picture is always first, so index 0 of a picture list is always
                        // the main picture.
                        images.Add(new PrdImg { PRD_IMG = p.IMG, PRD_CODE = p.PRD_CODE, PRD_CODE1 = p.PRD_CODE});
                        // Optional pictures are added only when their flag is non-zero and keep
                        // their number in the code suffix; with only IMGYESNO2 and IMGYESNO3 set,
                        // the list is IMG, IMG2 as code_2, IMG3 as code_3.
                        if (p.IMGYESNO1 != 0) { images.Add(new PrdImg { PRD_IMG = p.IMG1, PRD_CODE = p.PRD_CODE + "_1" }); }
                        if (p.IMGYESNO2 != 0) { images.Add(new PrdImg { PRD_IMG = p.IMG2, PRD_CODE = p.PRD_CODE + "_2" }); }
                        if (p.IMGYESNO3 != 0) { images.Add(new PrdImg { PRD_IMG = p.IMG3, PRD_CODE = p.PRD_CODE + "_3" }); }
                        p.PIMG = images;
                    }
                }
                catch (Exception)
                {
                    // Any failure while building pictures clears the list, so the carousel is
                    // bound to null and nothing is selected.
                    _product = null;
                }
            }

            cview.ItemsSource = _product;
            if (_product == null)
                return;
            // Matches codes case-insensitively through ToUpper; if several products match, the
            // last one decides the selection and the title.
            foreach (ProductDet v in _product.Where(c => c.PRD_CODE.ToUpper().Equals(prd_code.ToUpper())).ToList())
            {
                cview.SelectedIndex = _product.IndexOf(v);
                this.Title = v.PRD_NAME;
                title1.Text = v.PRD_NAME;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Keeps the title and App.pKey on the card the user swiped to.
        /// </summary>
        private void Cview_ItemSwiped(PanCardView.CardsView view, PanCardView.EventArgs.ItemSwipedEventArgs e)
        {
            ProductDet details = e.Item as ProductDet;
            this.Title = details.PRD_NAME;
            title1.Text = details.PRD_NAME;
            App.pKey = details.PRD_CODE;
        }
        private void Cview_ItemAppearing(PanCardView.CardsView view, PanCardView.EventArgs.ItemAppearingEventArgs e)
        {
            // Clearing the source first makes the picture carousel rebind even if the new list is
            // the same instance as before.
            cview1.ItemsSource = null;
            ProductDet details = e.Item as ProductDet;
            this.Title = details.PRD_NAME;
            title1.Text = details.PRD_NAME;
            view.ForceLayout();
            cview1.ItemsSource = details.PIMG;
            App.pKey = details.PRD_CODE;
            if (cType == "N")
            {
                string prdcode = "";
                if (Application.Current.Properties.ContainsKey("newarvpcode"))
                {
                    prdcode = Application.Current.Properties["newarvpcode"].ToString();
                }
                if (!string.IsNullOrWhiteSpace(prdcode))
                {
                    // The stored value is a list of codes, each followed by the separator "`!~";
                    // with "A1`!~" stored, showing B2 gives "A1`!~B2`!~", while showing A1 again
                    // leaves it unchanged.
                    if (!Array.Exists(prdcode.Split(new string[] { "`!~" }, StringSplitOptions.None), s => s.Equals(details.PRD_CODE)))
                    {
                        prdcode = prdcode + details.PRD_CODE + "`!~";
                    }
                }
                else { prdcode = prdcode + details.PRD_CODE + "`!~"; }
                Application.Current.Properties["newarvpcode"] = prdcode;
                // The save is started without being awaited, so the page does not wait for the
                // write to finish.
                Application.Current.SavePropertiesAsync();
                details.BACKCOLOR = "";
            }
        }
        #endregion

        /// <summary>
        /// Opens the specification panel for the product at the current carousel index.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            this.specification.IsVisible = true;
            // Every field is cleared first so that values from the previously shown product do not
            // stay in fields this product leaves empty.
            phead.Text = ""; psubcatg.Text = ""; pcatg.Text = ""; pprd_code.Text = ""; pmrp.Text = ""; pgst.Text = ""; ppacking.Text = ""; pmoq.Text = "";pprd_unit.Text = "";pprd_desc.Text="";
            ProductDet details = _product.ElementAt(cview.SelectedIndex);
            phead.Text = details.PRD_NAME;
            pprd_code.Text = details.PRD_CODE;
            psubcatg.Text = details.SUBCATG;
            pcatg.Text = details.CATEGORY;
            // The format "0.00;;#" prints two decimals for non-zero values and nothing for zero,
            // so an MRP of 12.5 shows "₹ 12.50" and zero shows "₹ ".
            pmrp.Text = "₹ " + details.MRP.ToString("0.00;;#");
            pgst.Text = details.GSTTAX.ToString("0.00;;#") + " %";
            // A minimum order quantity of zero hides both MOQ rows instead of showing 0.
            if (details.MOQ == 0)
            {
                mmoq.IsVisible = false; mmoq1.IsVisible = false;
            }
            else
            {
                mmoq.IsVisible = true; mmoq1.IsVisible = true;
                pmoq.Text = details.MOQ.ToString();
                pmoq.IsVisible = true;
            }

            if (string.IsNullOrWhiteSpace(details.PRD_UNIT))
            {
                pprd_unit.IsVisible = false;
            }
            else
            {
                pprd_unit.Text = details.PRD_UNIT;
                pprd_unit.IsVisible = true;
            }
            if (string.IsNullOrWhiteSpace(details.PRD_DESC))
            {
                pprd_desc.IsVisible = false;
            }
            else
            {
                pprd_desc.Text = details.PRD_DESC;
                pprd_desc.IsVisible = true;
            }

        }
        /// <summary>
        /// Hides the badge before the request so a failed request leaves it hidden; every error is
        /// swallowed and the badge stays hidden.
        /// </summary>
        private async void GetCart()
        {
            try
            {
                this.fcart.IsVisible = false;
                HttpClient client = new HttpClient();
                var data = "unid=" + App.pDeviceId;
                var response = await client.GetStringAsync(App.pUrl + "getCart.aspx?" + data);
                var obj = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                // The reply is read as a list of rows whose first row carries CNT; the value is
                // parsed as a short, and any parse or shape error ends in the empty catch.
                int cnt = short.Parse(obj[0]["CNT"].ToString());
                if (cnt != 0)
                {
                    cart.Text = cnt.ToString();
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

        /// <summary>
        /// Closes both overlays at once, unlike GoBack, which closes one per press.
        /// </summary>
        private void Button_Clicked_1(object sender, EventArgs e)
        {
            this.specification.IsVisible = false;
            this.booking.IsVisible = false;


        }
        /// <summary>
        /// Returning true consumes the hardware back press; GoBack decides whether the page is
        /// actually popped.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            GoBack();
            return true;
        }

        /// <summary>
        /// Asks the server whether the current product can be booked before opening the booking
        /// panel.
        /// </summary>
        private async void Button_Clicked_2(object sender, EventArgs e)
        {
            if (App.ChkConnection())
            {
                try
                {
                    ProductDet details = _product.ElementAt(cview.SelectedIndex);
                    HttpClient client = new HttpClient();
                    var data = "unid=" + App.pDeviceId + "&prd_code=" + details.PRD_CODE;
                    var response = await client.GetStringAsync(App.pUrl + "chkProduct.aspx?" + data);
                    var obj = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                    byte result = byte.Parse(obj[0]["status"].ToString());
                    // Status 1 opens the booking form, 2 means the item is already in the cart, 3
                    // is a failed check, and any other value points to the subscription.
                    switch (result)
                    {
                        case 1:
                            this.booking.IsVisible = true;
                            prdcode.Text = "";
                            prdname.Text = "";
                            prd_unit.Text = "";
                            rate.Text = "";
                            qty.Text = "";
                            // All booking fields are emptied before being refilled, so the
                            // quantity and remarks of an earlier booking are not carried over.
                            tboxpcs.Text = "";
                            boxpcs.Text = "";
                            totqty.Text = "";
                            remarks.Text = ""; moq.Text = "";
                            prdcode.Text = details.PRD_CODE;
                            prdname.Text = details.PRD_NAME;
                            prd_unit.Text = details.PRD_UNIT;
                            rate.Text = details.RATE.ToString();
                            moq.Text = details.MOQ.ToString();
                            boxpcs.Text = details.BOX.ToString();
                            // Shows the pieces per carton beside the quantity entry, for example "
                            // X 12 Pcs" when BOX is 12 and the unit is Pcs.
                            tboxpcs.Text = " X " + details.BOX.ToString() + " " + details.PRD_UNIT;
                            qty.Focus();
                            break;
                        case 2:
                            qty.Text = "";
                            DependencyService.Get<IMessage>().ShortAlert("Item already exists in the cart. Kindly go to your cart and modify the quantity instead");
                            break;
                        case 3:
                            qty.Text = "";
                            DependencyService.Get<IMessage>().ShortAlert("Booking Failed. Please try again.");
                            break;
                        default:
                            qty.Text = "";
                            DependencyService.Get<IMessage>().ShortAlert("Please check your subscription status.");
                            break;
                    }
                }
                catch (Exception)
                {
                    DependencyService.Get<IMessage>().ShortAlert("Booking Failed. Please try again.");
                }
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert("No Net Connection.");
            }
        }
        /// <summary>
        /// Disables the button during the request so repeated taps cannot send the same booking
        /// twice.
        /// </summary>
        private async void Button_Clicked_3(object sender, EventArgs e)
        {
            var button = (Button)sender;
            button.IsEnabled = false;
            // An empty quantity stops the booking and gives the button back before any request is
            // made.
            if (string.IsNullOrWhiteSpace(qty.Text))
            {
                await DisplayAlert(App.pTitle, "Please enter No of Carton.", "Ok");
                qty.Focus();
                button.IsEnabled = true;
                return;
            }
            var data = "unid=" + App.pDeviceId;
            // Product name and remarks are percent-encoded because they are free text; the other
            // values are appended as they are.
            data = data + "&prd_name=" + Uri.EscapeDataString(prdname.Text ?? "");
            data = data + "&remarks=" + Uri.EscapeDataString(remarks.Text ?? "");
            data = data + "&box=" + qty.Text;
            data = data + "&boxpcs=" + boxpcs.Text;
            data = data + "&rate=" + rate.Text;
            data = data + "&prd_code=" + prdcode.Text;
            data = data + "&prd_unit=" + prd_unit.Text;
            try
            {
                var response = await _client.GetStringAsync(App.pUrl + "/SaveCart.aspx?" + data);
                var obj = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                byte result = byte.Parse(obj[0]["result"].ToString());
                switch (result)
                {
                    case 0:
                        DependencyService.Get<IMessage>().ShortAlert("Invalid User. Please check your subscription!");
                        break;
                    case 1:
                        DependencyService.Get<IMessage>().ShortAlert("Booking Done Successfully!");
                        break;
                    case 2:
                        DependencyService.Get<IMessage>().ShortAlert("Item already exists in the cart. Kindly go to your cart and modify the quantity instead.");
                        break;
                    default:
                        DependencyService.Get<IMessage>().ShortAlert("Booking Failed. Please try again.");
                        break;
                }
            }
            catch (Exception)
            {
                DependencyService.Get<IMessage>().ShortAlert("Booking Failed. Please try again.");
            }
            // The cart is refreshed, the button re-enabled and the form closed whatever the server
            // answered, including after an exception.
            GetCart();
            button.IsEnabled = true;
            this.booking.IsVisible = false;
        }

        /// <summary>
        /// Shows the total pieces as cartons times pieces per carton; with 3 cartons and a carton
        /// of 12 in Pcs it shows "=  36 Pcs".
        /// </summary>
        private void Qty_TextChanged(object sender, TextChangedEventArgs e)
        {
            int boxc = 0;
            int boxpcsv = 0;
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // A quantity that is not a whole number leaves boxc at 0, so the total shows 0.
                int.TryParse(e.NewTextValue, out boxc);
            }
            if (!string.IsNullOrWhiteSpace(boxpcs.Text))
            {
                boxpcsv = int.Parse(boxpcs.Text);
            }
            int total = boxc * boxpcsv;
            totqty.Text = "=  " + total.ToString("0") + " " + prd_unit.Text;
        }
        /// <summary>
        /// Opens the tapped picture of the current product on its own page.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            var pictureIndex = cview1.SelectedIndex;
            ProductDet details = _product.ElementAt(cview.SelectedIndex);
            List<PrdImg> images = new List<PrdImg>();
            string img = "";
            string code = details.PRD_CODE;
            // The picture's number is in its code (PRD_CODE + "_n"), since a missing picture leaves no place in the carousel.
            switch (pictureIndex == 0 ? 0 : int.Parse(details.PIMG[pictureIndex].PRD_CODE.Substring(code.Length + 1)))
            {
                case 1:
                    img = details.IMG1;
                    code = code + "_1";
                    break;
                case 2:
                    img = details.IMG2;
                    code = code + "_2";
                    break;
                case 3:
                    img = details.IMG3;
                    code = code + "_3";
                    break;
                default:
                    img = details.IMG;
                    break;
            }
            images.Add(new PrdImg { PRD_IMG = img, PRD_CODE = code });
            // The guard is checked only after the picture is chosen; a tap during a pending push
            // leaves the page unchanged.
            if (isTap)
                return;
            this.isTap = true;
            await Navigation.PushAsync(new ProductImg(details.PRD_CODE,details.PRD_NAME, images));
            this.isTap = false;
        }
        private async void Cart_Clicked(object sender, EventArgs e)
        {
            if (isTap) { return; }
            isTap = true;
            // The push runs without animation, and isTap stays set until it completes.
            await Navigation.PushAsync(new Cart(),false);
            isTap = false;
        }
        private void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap) { return; }
            isTap = true;
            GoBack();
            isTap = false;
        }
        private void Cview1_UserInteracted(PanCardView.CardsView view, PanCardView.EventArgs.UserInteractedEventArgs args)
        {
        }
        /// <summary>
        /// Replacing MainPage with a new AppShell drops the whole navigation stack instead of
        /// popping back page by page.
        /// </summary>
        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap) { return; }
            isTap = true;
            Xamarin.Forms.Application.Current.MainPage = new AppShell();
            isTap = false;
        }
    }
}
