#pragma warning disable 1591

using PanCardView.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace GARSALIX.Views {
    
    
    public partial class PDetail : Xamarin.Forms.ContentPage {
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label title1;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Frame fcart;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label cart;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private PanCardView.CarouselView cview1;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private PanCardView.CardsView cview;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private ContentView specification;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label phead;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label pprd_code;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label pcatg;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label psubcatg;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label pmrp;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label pgst;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label ppacking;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private StackLayout mmoq;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private BoxView mmoq1;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label pmoq;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label pprd_unit;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label pprd_desc;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private ContentView booking;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label prdcode;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label prdname;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label prd_unit;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label rate;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label moq;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label boxpcs;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Entry qty;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label tboxpcs;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Label totqty;
        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")] private Entry remarks;

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent() {
            var resources = Application.Current.Resources;
            var normalFont = (string)resources["NormalFont"];
            var boldFont = (string)resources["BoldFont"];
            var overlayColor = new Color(0.501960813999176, 0.501960813999176, 0.501960813999176, 0.7529411911964417);

            title1 = new Label { Text = "", Style = (Style)resources["tabTitle"] };
            cart = new Label { FontSize = 10, TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, WidthRequest = 18, HeightRequest = 18 };
            fcart = new Frame { HasShadow = false, CornerRadius = 10, IsClippedToBounds = true, BorderColor = (Color)resources["CartColor"], Padding = new Thickness(0) };
            cview1 = new PanCardView.CarouselView();
            cview = new PanCardView.CardsView();
            specification = new ContentView();
            booking = new ContentView();
            mmoq = new StackLayout { Orientation = StackOrientation.Horizontal };
            mmoq1 = new BoxView { HeightRequest = 1, Color = (Color)resources["GrayColor"] };
            qty = new Entry();
            remarks = new Entry();
            Label Caption(string text) => new Label { Text = text, FontSize = 12, FontFamily = normalFont, VerticalOptions = LayoutOptions.Center };
            Label Value() => new Label { FontSize = 14, TextColor = Color.Black, FontFamily = boldFont, HorizontalOptions = LayoutOptions.EndAndExpand, HorizontalTextAlignment = TextAlignment.End };
            BoxView Separator() => new BoxView { HeightRequest = 1, Color = (Color)resources["GrayColor"] };
            StackLayout Row(string caption, View value) => new StackLayout { Orientation = StackOrientation.Horizontal, Children = { Caption(caption), value } };
            phead = new Label { TextColor = Color.Black, FontSize = 18, FontFamily = boldFont, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand, VerticalTextAlignment = TextAlignment.Center, MaxLines = 3 };
            pprd_code = Value(); pcatg = Value(); psubcatg = Value(); pmrp = Value(); pgst = Value(); ppacking = Value(); pmoq = Value(); pprd_unit = Value();
            pprd_desc = new Label { FontSize = 14, TextColor = Color.Black, FontFamily = normalFont, LineBreakMode = LineBreakMode.WordWrap };
            prdcode = new Label { FontSize = 12, FontFamily = normalFont };
            prdname = new Label { FontSize = 16, TextColor = Color.Black, FontFamily = boldFont, LineBreakMode = LineBreakMode.WordWrap };
            prd_unit = Value(); rate = Value(); moq = Value();
            boxpcs = new Label { IsVisible = false, FontSize = 14 };
            tboxpcs = new Label { Text = "", FontSize = 12, FontFamily = normalFont };
            totqty = new Label { Text = "", FontSize = 14, TextColor = Color.Black, FontFamily = boldFont };

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            void Register(string name, Element element) {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null) {
                    element.StyleId = name;
                }
            }
            Register("title1", title1);
            Register("fcart", fcart);
            Register("cart", cart);
            Register("cview1", cview1);
            Register("cview", cview);
            Register("specification", specification);
            Register("phead", phead);
            Register("pprd_code", pprd_code);
            Register("pcatg", pcatg);
            Register("psubcatg", psubcatg);
            Register("pmrp", pmrp);
            Register("pgst", pgst);
            Register("ppacking", ppacking);
            Register("mmoq", mmoq);
            Register("mmoq1", mmoq1);
            Register("pmoq", pmoq);
            Register("pprd_unit", pprd_unit);
            Register("pprd_desc", pprd_desc);
            Register("booking", booking);
            Register("prdcode", prdcode);
            Register("prdname", prdname);
            Register("prd_unit", prd_unit);
            Register("rate", rate);
            Register("moq", moq);
            Register("boxpcs", boxpcs);
            Register("qty", qty);
            Register("tboxpcs", tboxpcs);
            Register("totqty", totqty);
            Register("remarks", remarks);

            // The title bar: back, title, cart badge, home. The title is the shown product's name, set from code.
            Shell.SetTabBarIsVisible(this, false);
            var titleGrid = new Grid {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 2, 0),
                ColumnSpacing = 1,
                Padding = new Thickness(5)
            };
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.1, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
            var backImage = new Image { Source = "back.png", VerticalOptions = LayoutOptions.CenterAndExpand, Aspect = Aspect.AspectFit };
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += Back_Tapped;
            backImage.GestureRecognizers.Add(backTap);
            titleGrid.Children.Add(backImage, 0, 0);
            titleGrid.Children.Add(title1, 1, 0);

            var cartImage = new Image { Source = "cart.png", VerticalOptions = LayoutOptions.Center, HeightRequest = 34.6, WidthRequest = 34.6 };
            AbsoluteLayout.SetLayoutBounds(cartImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(cartImage, AbsoluteLayoutFlags.All);
            fcart.Content = new StackLayout { BackgroundColor = (Color)resources["CartColor"], Children = { cart } };
            AbsoluteLayout.SetLayoutBounds(fcart, new Rectangle(0.9, -0.1, -1, -1));
            AbsoluteLayout.SetLayoutFlags(fcart, AbsoluteLayoutFlags.PositionProportional);
            var cartLayout = new AbsoluteLayout { WidthRequest = 36, Children = { cartImage, fcart } };
            var cartTap = new TapGestureRecognizer();
            cartTap.Tapped += Cart_Clicked;
            cartLayout.GestureRecognizers.Add(cartTap);
            var homeImage = new Image { Source = "home.png", Aspect = Aspect.AspectFit, HeightRequest = 34.6, WidthRequest = 34.6 };
            var homeTap = new TapGestureRecognizer();
            homeTap.Tapped += Home_Clicked;
            homeImage.GestureRecognizers.Add(homeTap);
            titleGrid.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { cartLayout, homeImage } }, 2, 0);
            Shell.SetTitleView(this, titleGrid);

            var rootLayout = new AbsoluteLayout { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };

            // The pictures of the shown product above its card; swiping the card changes both.
            cview1.IsCyclical = false;
            cview1.HeightRequest = 445;
            cview1.HorizontalOptions = LayoutOptions.FillAndExpand;
            cview1.BackgroundColor = Color.White;
            cview1.ItemTemplate = CreateImageTemplate();
            cview1.UserInteracted += Cview1_UserInteracted;
            cview1.Children.Add(new IndicatorsControl { IsEnabled = false });
            cview1.Children.Add(new LeftArrowControl { Margin = new Thickness(-5, 0, 0, 0), ImageSource = "previous" });
            cview1.Children.Add(new RightArrowControl { Margin = new Thickness(-5, 0, 0, 0), ImageSource = "next" });

            cview.IsCyclical = false;
            cview.HorizontalOptions = LayoutOptions.FillAndExpand;
            cview.VerticalOptions = LayoutOptions.FillAndExpand;
            cview.ItemTemplate = LoadDataTemplate();
            cview.ItemSwiped += Cview_ItemSwiped;
            cview.ItemAppearing += Cview_ItemAppearing;

            var mainLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children = { cview1, cview }
            };
            AbsoluteLayout.SetLayoutBounds(mainLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainLayout, AbsoluteLayoutFlags.All);
            rootLayout.Children.Add(mainLayout);

            // Both overlays as Cart's popup: a grey veil, a rounded frame, a header with a close button, a separator, then the content.
            void Overlay(ContentView overlay, Label header, View content) {
                overlay.BackgroundColor = overlayColor;
                overlay.IsVisible = false;
                AbsoluteLayout.SetLayoutBounds(overlay, new Rectangle(0, 0, 1, 1));
                AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
                var closeButton = new ImageButton {
                    Source = "cancel.png",
                    BackgroundColor = (Color)resources["titleColor"],
                    Padding = new Thickness(5),
                    CornerRadius = 10,
                    WidthRequest = 35,
                    HeightRequest = 35,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    CommandParameter = "0"
                };
                closeButton.Clicked += Button_Clicked_1;
                var headerLayout = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Spacing = 0,
                    Children = { header, closeButton }
                };
                var separator = new BoxView { HeightRequest = 2, BackgroundColor = (Color)resources["GrayColor"], Margin = new Thickness(-25, 5, -25, 0) };
                overlay.Content = new Frame {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    CornerRadius = 25,
                    HasShadow = false,
                    BorderColor = Color.Silver,
                    VerticalOptions = LayoutOptions.Start,
                    Margin = new Thickness(20, 10, 20, 0),
                    Content = new StackLayout { Children = { headerLayout, separator, new ScrollView { Padding = new Thickness(5), Content = content } } }
                };
                rootLayout.Children.Add(overlay);
            }

            // The specification: the product's name, then caption and value rows as on the card.
            mmoq.Children.Add(Caption("MOQ"));
            mmoq.Children.Add(pmoq);
            var unitRow = Row("Unit", pprd_unit);
            unitRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", source: pprd_unit));
            var packingRow = Row("PACKING ", ppacking);
            packingRow.SetBinding(VisualElement.IsVisibleProperty, new Binding("Text", source: ppacking, converter: (IValueConverter)resources["stringNull"]));
            var descCaption = Caption("DESCRIPTION");
            descCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible", source: pprd_desc));
            Overlay(specification, phead, new StackLayout {
                Children = {
                    Row("CODE ", pprd_code), Separator(),
                    Row("CATEGORY ", pcatg), Separator(),
                    Row("SUB CATEGORY ", psubcatg), Separator(),
                    Row("MRP ", pmrp), Separator(),
                    Row("GST ", pgst), Separator(),
                    packingRow,
                    mmoq, mmoq1,
                    unitRow, Separator(),
                    descCaption, pprd_desc
                }
            });

            // The booking: the product, how many cartons (times the pieces per carton), remarks, Book.
            var bookNowLabel = new Label {
                Text = "Book Now",
                TextColor = Color.Black,
                FontSize = 20,
                FontAttributes = FontAttributes.Bold,
                FontFamily = normalFont,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            qty.ReturnType = ReturnType.Next;
            qty.Keyboard = Keyboard.Numeric;
            qty.MaxLength = 6;
            qty.FontSize = 14;
            qty.TextChanged += Qty_TextChanged;
            qty.TextColor = Color.Black;
            qty.HorizontalOptions = LayoutOptions.FillAndExpand;
            qty.FontFamily = normalFont;
            var quantityRow = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children = {
                    new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Children = { Caption("Carton"), qty } },
                    new StackLayout { HorizontalOptions = LayoutOptions.EndAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand, Spacing = 0, Children = { tboxpcs, totqty } }
                }
            };
            remarks.ReturnType = ReturnType.Done;
            remarks.Keyboard = Keyboard.Text;
            remarks.MaxLength = 40;
            remarks.FontSize = 14;
            remarks.FontFamily = normalFont;
            var bookButton = new Button {
                Text = "Book",
                BackgroundColor = (Color)resources["titleColor"],
                TextColor = Color.White,
                FontSize = 14,
                FontFamily = normalFont,
                CornerRadius = 20
            };
            bookButton.Clicked += Button_Clicked_3;
            Overlay(booking, bookNowLabel, new StackLayout {
                Children = {
                    prdname, prdcode, Separator(),
                    Row("Rate ", rate), Row("MOQ ", moq), Row("Unit ", prd_unit), boxpcs,
                    quantityRow,
                    new Label { Text = "Remarks", FontAttributes = FontAttributes.Bold, FontSize = 12, FontFamily = normalFont },
                    remarks,
                    bookButton
                }
            });

            Content = rootLayout;
        }
    }
}
