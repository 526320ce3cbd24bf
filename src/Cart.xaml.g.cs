#pragma warning disable 1591

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GARSALIX.Views {
    
    
    public partial class Cart : Xamarin.Forms.ContentPage {
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            var resources = Application.Current.Resources;

            title1 = new Label();
            totcnt = new Label();
            stotbox = new Label();
            stotqty = new Label();
            cartView = new ListView();
            nocart = new Frame();
            checkout = new Button();
            booking = new ContentView();
            prdcode = new Label();
            prdname = new Label();
            prd_unit = new Label();
            billno = new Label();
            moq = new Label();
            boxpcs = new Label();
            rate = new Label();
            qty = new Entry();
            tboxpcs = new Label();
            totqty = new Label();
            remarks = new Entry();
            popup = new ContentView();
            activityIndicator = new ActivityIndicator();

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            void Register(string name, Element element) {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null) {
                    element.StyleId = name;
                }
            }
            Register("title1", title1);
            Register("totcnt", totcnt);
            Register("stotbox", stotbox);
            Register("stotqty", stotqty);
            Register("cartView", cartView);
            Register("nocart", nocart);
            Register("checkout", checkout);
            Register("booking", booking);
            Register("prdcode", prdcode);
            Register("prdname", prdname);
            Register("prd_unit", prd_unit);
            Register("billno", billno);
            Register("moq", moq);
            Register("boxpcs", boxpcs);
            Register("rate", rate);
            Register("qty", qty);
            Register("tboxpcs", tboxpcs);
            Register("totqty", totqty);
            Register("remarks", remarks);
            Register("popup", popup);
            Register("activityIndicator", activityIndicator);

            Shell.SetTabBarIsVisible(this, false);
            Title = "Cart";
            var backButtonBehavior = new BackButtonBehavior();
            backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, new Binding("Back_Tapped"));
            Shell.SetBackButtonBehavior(this, backButtonBehavior);

            var titleGrid = new Grid {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 0, 0),
                ColumnSpacing = 5,
                Padding = new Thickness(5)
            };
            Grid.SetRow(titleGrid, 0);
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(36) });
            title1.Text = "Cart";
            Grid.SetColumn(title1, 0);
            title1.Style = (Style)resources["tabTitle"];
            titleGrid.Children.Add(title1);
            var homeImage = new Image {
                Source = "home.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFit,
                HeightRequest = 34.6,
                WidthRequest = 34.6
            };
            Grid.SetColumn(homeImage, 1);
            var homeTap = new TapGestureRecognizer();
            homeTap.Tapped += Home_Clicked;
            homeImage.GestureRecognizers.Add(homeTap);
            titleGrid.Children.Add(homeImage);
            Shell.SetTitleView(this, titleGrid);

            var rootLayout = new AbsoluteLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var mainGrid = new Grid {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.8, GridUnitType.Star) });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });

            var summaryGrid = new Grid();
            Grid.SetRow(summaryGrid, 0);
            summaryGrid.BackgroundColor = (Color)resources["titleColor"];
            summaryGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
            summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.3, GridUnitType.Star) });
            summaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });

            var totalItemsLabel = new Label { TextColor = Color.White, Text = "Total Items", HorizontalTextAlignment = TextAlignment.Center };
            Grid.SetRow(totalItemsLabel, 0);
            Grid.SetColumn(totalItemsLabel, 0);
            totalItemsLabel.FontFamily = (string)resources["NormalFont"];
            summaryGrid.Children.Add(totalItemsLabel);

            var totalCartonLabel = new Label { TextColor = Color.White, Text = "Total Carton", HorizontalTextAlignment = TextAlignment.Center };
            Grid.SetRow(totalCartonLabel, 0);
            Grid.SetColumn(totalCartonLabel, 1);
            totalCartonLabel.FontFamily = (string)resources["NormalFont"];
            summaryGrid.Children.Add(totalCartonLabel);

            var totalQtyLabel = new Label { TextColor = Color.White, Text = "Total Qty", HorizontalTextAlignment = TextAlignment.Center };
            Grid.SetRow(totalQtyLabel, 0);
            Grid.SetColumn(totalQtyLabel, 2);
            totalQtyLabel.FontFamily = (string)resources["NormalFont"];
            summaryGrid.Children.Add(totalQtyLabel);

            Grid.SetRow(totcnt, 1);
            Grid.SetColumn(totcnt, 0);
            totcnt.TextColor = Color.White;
            totcnt.HorizontalTextAlignment = TextAlignment.Center;
            totcnt.FontFamily = (string)resources["NormalFont"];
            summaryGrid.Children.Add(totcnt);

            Grid.SetRow(stotbox, 1);
            Grid.SetColumn(stotbox, 1);
            stotbox.TextColor = Color.White;
            stotbox.HorizontalTextAlignment = TextAlignment.Center;
            stotbox.FontFamily = (string)resources["NormalFont"];
            summaryGrid.Children.Add(stotbox);

            Grid.SetRow(stotqty, 1);
            Grid.SetColumn(stotqty, 2);
            stotqty.TextColor = Color.White;
            stotqty.HorizontalTextAlignment = TextAlignment.Center;
            stotqty.FontFamily = (string)resources["NormalFont"];
            summaryGrid.Children.Add(stotqty);

            mainGrid.Children.Add(summaryGrid);

            Grid.SetRow(cartView, 1);
            cartView.SelectionMode = ListViewSelectionMode.None;
            cartView.HasUnevenRows = true;
            cartView.SetBinding(ListView.SelectedItemProperty, new Binding("SelcetedItem", BindingMode.TwoWay));
            cartView.SeparatorVisibility = SeparatorVisibility.None;
            cartView.Footer = "";
            var itemTemplate = new DataTemplate();
            var itemTemplateLoader = new CartItemTemplate();
            itemTemplateLoader.parentValues = new object[] { itemTemplate, cartView, mainGrid, rootLayout, this };
            itemTemplateLoader.root = this;
            ((IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
            cartView.ItemTemplate = itemTemplate;
            mainGrid.Children.Add(cartView);

            Grid.SetRow(nocart, 1);
            nocart.IsClippedToBounds = true;
            nocart.HasShadow = false;
            nocart.Padding = new Thickness(0);
            nocart.BackgroundColor = Color.White;
            nocart.IsVisible = false;
            nocart.CornerRadius = 20;
            nocart.OutlineColor = new OnPlatform<Color> {
                Android = (Color)resources["titleColor3"],
                iOS = (Color)resources["titleColor3"]
            };
            nocart.Margin = new OnPlatform<Thickness> {
                Android = new Thickness(10),
                iOS = new Thickness(10)
            };
            var noCartLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 1
            };
            var noCartLabel = new Label {
                Text = "No Items present in CART",
                Font = Font.SystemFontOfSize(18)
            };
            noCartLabel.FontFamily = (string)resources["NormalFont"];
            noCartLabel.HorizontalTextAlignment = TextAlignment.Start;
            noCartLabel.VerticalOptions = LayoutOptions.Start;
            noCartLabel.VerticalTextAlignment = TextAlignment.Center;
            noCartLabel.Margin = new Thickness(10);
            noCartLabel.LineBreakMode = LineBreakMode.WordWrap;
            noCartLayout.Children.Add(noCartLabel);
            nocart.Content = noCartLayout;
            mainGrid.Children.Add(nocart);

            var checkoutLayout = new StackLayout();
            Grid.SetRow(checkoutLayout, 2);
            checkout.Text = "Checkout / Confirm Order";
            checkout.FontFamily = (string)resources["NormalFont"];
            checkout.BackgroundColor = (Color)resources["titleColor"];
            checkout.TextColor = Color.White;
            checkout.Clicked += OnCheckout;
            checkoutLayout.Children.Add(checkout);
            mainGrid.Children.Add(checkoutLayout);

            rootLayout.Children.Add(mainGrid);

            booking.BackgroundColor = new Color(0.501960813999176, 0.501960813999176, 0.501960813999176, 0.7529411911964417);
            booking.IsVisible = false;
            AbsoluteLayout.SetLayoutBounds(booking, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(booking, AbsoluteLayoutFlags.All);

            var bookingFrame = new Frame {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CornerRadius = 25,
                HasShadow = false,
                OutlineColor = Color.Silver,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(20, 10, 20, 0)
            };
            var bookingLayout = new StackLayout();

            var headerLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(0)
            };
            var bookNowLabel = new Label {
                Text = "Book Now",
                TextColor = Color.Black,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            bookNowLabel.FontFamily = (string)resources["NormalFont"];
            bookNowLabel.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(bookNowLabel, 0);
            headerLayout.Children.Add(bookNowLabel);

            var closeButton = new ImageButton { Source = "cancel.png" };
            closeButton.Clicked += Close_Clicked;
            closeButton.BackgroundColor = (Color)resources["titleColor"];
            closeButton.Padding = new Thickness(5);
            closeButton.CornerRadius = 10;
            Grid.SetColumn(closeButton, 1);
            closeButton.WidthRequest = 35;
            closeButton.HeightRequest = 35;
            closeButton.HorizontalOptions = LayoutOptions.EndAndExpand;
            closeButton.CommandParameter = "0";
            headerLayout.Children.Add(closeButton);
            bookingLayout.Children.Add(headerLayout);

            var separator = new BoxView { HeightRequest = 2 };
            separator.BackgroundColor = (Color)resources["GrayColor"];
            separator.Margin = new Thickness(-25, 5, -25, 0);
            bookingLayout.Children.Add(separator);

            var bookingScroll = new ScrollView { Padding = new Thickness(5) };
            var detailLayout = new StackLayout();

            foreach (var hiddenLabel in new[] { prdcode, prdname, prd_unit, billno, moq, boxpcs, rate }) {
                hiddenLabel.IsVisible = false;
                hiddenLabel.FontSize = 14;
                detailLayout.Children.Add(hiddenLabel);
            }

            var quantityRow = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var cartonLayout = new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand };
            var cartonLabel = new Label { Text = "Carton", FontSize = 12 };
            cartonLabel.FontFamily = (string)resources["NormalFont"];
            cartonLayout.Children.Add(cartonLabel);

            qty.ReturnType = ReturnType.Next;
            qty.Keyboard = Keyboard.Numeric;
            qty.MaxLength = 6;
            qty.FontSize = 14;
            qty.TextChanged += Qty_TextChanged;
            qty.TextColor = Color.Black;
            qty.HorizontalOptions = LayoutOptions.FillAndExpand;
            qty.FontFamily = (string)resources["NormalFont"];
            cartonLayout.Children.Add(qty);
            quantityRow.Children.Add(cartonLayout);

            var totalsLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Spacing = 0,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            tboxpcs.Text = "";
            tboxpcs.FontSize = 12;
            tboxpcs.FontFamily = (string)resources["NormalFont"];
            totalsLayout.Children.Add(tboxpcs);
            totqty.Text = "";
            totqty.FontSize = 14;
            totqty.TextColor = Color.Black;
            totqty.FontFamily = (string)resources["BoldFont"];
            totalsLayout.Children.Add(totqty);
            quantityRow.Children.Add(totalsLayout);
            detailLayout.Children.Add(quantityRow);

            var remarksLabel = new Label {
                Text = "Remarks",
                FontAttributes = FontAttributes.Bold,
                FontSize = 12
            };
            remarksLabel.FontFamily = (string)resources["NormalFont"];
            detailLayout.Children.Add(remarksLabel);

            remarks.ReturnType = ReturnType.Done;
            remarks.Keyboard = Keyboard.Text;
            remarks.MaxLength = 40;
            remarks.FontSize = 14;
            remarks.FontFamily = (string)resources["NormalFont"];
            detailLayout.Children.Add(remarks);

            var updateButton = new Button { Text = "Update" };
            updateButton.BackgroundColor = (Color)resources["titleColor"];
            updateButton.TextColor = Color.White;
            updateButton.Clicked += Update_Clicked;
            updateButton.FontSize = 14;
            updateButton.FontFamily = (string)resources["NormalFont"];
            updateButton.CornerRadius = 20;
            detailLayout.Children.Add(updateButton);

            bookingScroll.Content = detailLayout;
            bookingLayout.Children.Add(bookingScroll);
            bookingFrame.Content = bookingLayout;
            booking.Content = bookingFrame;
            rootLayout.Children.Add(booking);

            popup.BackgroundColor = new Color(0.501960813999176, 0.501960813999176, 0.501960813999176, 0.7529411911964417);
            popup.Padding = new Thickness(10, 0);
            popup.IsVisible = false;
            AbsoluteLayout.SetLayoutBounds(popup, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(popup, AbsoluteLayoutFlags.All);
            activityIndicator.VerticalOptions = LayoutOptions.Center;
            activityIndicator.HorizontalOptions = LayoutOptions.Center;
            activityIndicator.IsRunning = true;
            AbsoluteLayout.SetLayoutBounds(activityIndicator, new Rectangle(0.5, 0.5, 100, 100));
            AbsoluteLayout.SetLayoutFlags(activityIndicator, AbsoluteLayoutFlags.PositionProportional);
            popup.Content = activityIndicator;
            rootLayout.Children.Add(popup);

            Content = rootLayout;
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label title1;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label totcnt;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label stotbox;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label stotqty;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.ListView cartView;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Frame nocart;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Button checkout;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.ContentView booking;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label prdcode;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label prdname;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label prd_unit;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label billno;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label moq;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label boxpcs;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label rate;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Entry qty;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label tboxpcs;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Label totqty;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.Entry remarks;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.ContentView popup;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private global::Xamarin.Forms.ActivityIndicator activityIndicator;

        private sealed partial class CartItemTemplate {
            [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
            internal object[] parentValues;

            [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
            internal global::GARSALIX.Views.Cart root;
        }
    }
}
