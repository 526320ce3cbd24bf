/*
 * Shows the shopping cart for this device and lets the user edit, remove or confirm its lines
 * against server pages addressed by App.pUrl, each keyed by App.pDeviceId. GetCart loads the
 * lines, fills the list and the totals, and hides the loading overlay; every server action ends by
 * calling it again so the page shows the server's state. OnMore fills the "booking" edit overlay
 * from a row, and Update_Clicked sends the edited carton count and remarks back. The isTap flag
 * keeps the remove, checkout and home actions from overlapping. The nested template builds each
 * row in code and wires its Edit and Remove buttons to OnMore and OnRemove on the page.
 */
using GARSALIX.Models;
using GARSALIX.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using Xamarin.Forms;

namespace GARSALIX.Views
{
    public partial class Cart : ContentPage
    {
        /// <summary>
        /// Re-entry guard shared by OnRemove, OnCheckout and Home_Clicked. While one of them is
        /// waiting on a dialog or a request, a second tap on any of them returns at once.
        /// </summary>
        bool isTap;
        /// <summary>
        /// One client instance serves every request this page sends.
        /// </summary>
        HttpClient _client = new HttpClient();

        public Cart()
        {
            InitializeComponent();
            // The loading overlay is shown from construction, so the page stays covered until the
            // first GetCart finishes and its finally block hides it.
            popup.IsVisible = true;
            activityIndicator.IsRunning = true;
            // Sends Shell's back arrow through GoBack, the same path as the hardware back button
            // in OnBackButtonPressed. An open edit overlay is therefore closed before the page is
            // left.
            Shell.SetBackButtonBehavior(this, new BackButtonBehavior
            {
                Command = new Command(() =>
                {
                    GoBack();
                })
            });
        }

        protected override void OnAppearing()
        {
            // Reloads on every appearance so the cart reflects changes made elsewhere. GetCart is
            // async void, so this call returns before the data arrives.
            GetCart();
            base.OnAppearing();
        }

        private async void GetCart()
        {
            try
            {
                popup.IsVisible = true;
                activityIndicator.IsRunning = true;
                var data = "unid=" + App.pDeviceId + "&option=details";
                // The device id alone selects the cart, and option=details requests the line list.
                var response = await _client.GetStringAsync(App.pUrl + "getCart.aspx?" + data);
                // A null result, such as a body of "null", becomes an empty list, so the counts
                // below are 0 and the empty-cart view shows.
                List<OrderDet> lines = JsonConvert.DeserializeObject<List<OrderDet>>(response) ?? new List<OrderDet>();
                cartView.ItemsSource = lines;
                totcnt.Text = lines.Count.ToString();
                // Example: QTY values 2 and 3 with QUANTITY 24 and 36 give totcnt "2", stotbox "5"
                // and stotqty "60". The "0.##" format shows at most two decimals and drops
                // trailing zeros, so 2.50 shows as "2.5".
                stotbox.Text = lines.Sum(c => c.QTY).ToString("0.##");
                stotqty.Text = lines.Sum(c => c.QUANTITY).ToString("0.##");
                // The list and checkout button show together, and the empty-cart view shows only
                // when they don't.
                cartView.IsVisible = lines.Count != 0;
                checkout.IsVisible = lines.Count != 0;
                nocart.IsVisible = lines.Count == 0;
            }
            catch (Exception)
            {
                // An alert appears only when the connection check fails. Other errors, such as bad
                // JSON, leave the previous list on screen with no message.
                if (!App.ChkConnection())
                    DependencyService.Get<IMessage>().ShortAlert("No Net Connection.");
            }
            finally
            {
                // Runs on success and failure alike, so the overlay never stays up after a load.
                popup.IsVisible = false;
                activityIndicator.IsRunning = false;
            }
        }

        private void OnMore(object sender, EventArgs e)
        {
            // The template binds CommandParameter to the row's whole object, which is why the cast
            // to OrderDet works.
            OrderDet line = (OrderDet)((Button)sender).CommandParameter;
            // Clearing first makes the assignment below a real change. Qty_TextChanged then fires
            // and recomputes the total even when the previous line had the same carton count.
            qty.Text = "";
            prdcode.Text = line.PRD_CODE;
            prdname.Text = line.PRD_NAME;
            prd_unit.Text = line.PRD_UNIT;
            billno.Text = line.BILLNO;
            rate.Text = line.RATE.ToString();
            moq.Text = line.MOQ.ToString();
            // Written with no decimals because Qty_TextChanged reads this text back with
            // int.Parse.
            boxpcs.Text = line.BOX.ToString("0");
            // Example: BOX 12 and unit "PCS" give " X 12 PCS".
            tboxpcs.Text = " X " + boxpcs.Text + " " + line.PRD_UNIT;
            qty.Text = line.QTY.ToString("0");
            remarks.Text = line.REMARKS;
            booking.IsVisible = true;
            qty.Focus();
        }

        /// <summary>
        /// Shows total pieces as cartons times pieces per box. Example: "3" with boxpcs "12" and
        /// unit "PCS" shows "=  36 PCS".
        /// </summary>
        private void Qty_TextChanged(object sender, TextChangedEventArgs e)
        {
            int boxc = 0;
            int boxpcsv = 0;
            if (!string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                // Text that isn't a whole number leaves boxc at 0, so the total shows 0.
                int.TryParse(e.NewTextValue, out boxc);
            }
            if (!string.IsNullOrWhiteSpace(boxpcs.Text))
            {
                boxpcsv = int.Parse(boxpcs.Text);
            }
            int total = boxc * boxpcsv;
            totqty.Text = "=  " + total.ToString("0") + " " + prd_unit.Text;
        }

        private async void Update_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            // Disabled during the request so a second tap can't send the update twice.
            button.IsEnabled = false;
            // Only emptiness is checked here. The trimmed text goes to the server without a
            // numeric check.
            if (string.IsNullOrWhiteSpace(qty.Text))
            {
                await DisplayAlert(App.pTitle, "Please enter No of Carton.", "Ok");
                qty.Focus();
                button.IsEnabled = true;
                return;
            }
            try
            {
                var data = "unid=" + App.pDeviceId;
                // Each value is escaped so characters such as '&' or spaces can't break the query
                // string.
                data = data + "&billno=" + Uri.EscapeDataString(billno.Text ?? "");
                data = data + "&box=" + Uri.EscapeDataString(qty.Text.Trim());
                data = data + "&remarks=" + Uri.EscapeDataString(remarks.Text ?? "");
                var response = await _client.GetStringAsync(App.pUrl + "UpdateCart.aspx?" + data);
                var obj = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                // The reply is read as a JSON array whose first object's "result" is 1 on success.
                // Any other number shows the failure message.
                if (byte.Parse(obj[0]["result"].ToString()) == 1)
                    DependencyService.Get<IMessage>().ShortAlert("Cart Updated Successfully!");
                else
                    DependencyService.Get<IMessage>().ShortAlert("Cart not updated. Please try again.");
            }
            catch (Exception)
            {
                DependencyService.Get<IMessage>().ShortAlert(App.ChkConnection() ? "Cart not updated. Please try again." : "No Net Connection.");
            }
            // On every outcome the button is re-enabled, the overlay is closed and the cart is
            // reloaded, so a failed update still shows the server's current values.
            button.IsEnabled = true;
            booking.IsVisible = false;
            GetCart();
        }

        private async void OnRemove(object sender, EventArgs e)
        {
            if (isTap) { return; }
            isTap = true;
            OrderDet line = (OrderDet)((Button)sender).CommandParameter;
            // Nothing is sent and nothing is reloaded unless the user answers Yes.
            if (await DisplayAlert(App.pTitle, "Remove " + line.PRD_NAME + " from the cart?", "Yes", "No"))
            {
                try
                {
                    // The line is picked by its bill number within this device's cart.
                    var data = "unid=" + App.pDeviceId + "&billno=" + Uri.EscapeDataString(line.BILLNO ?? "");
                    var response = await _client.GetStringAsync(App.pUrl + "DeleteCart.aspx?" + data);
                    var obj = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                    if (byte.Parse(obj[0]["result"].ToString()) == 1)
                        DependencyService.Get<IMessage>().ShortAlert("Item removed from the cart.");
                    else
                        DependencyService.Get<IMessage>().ShortAlert("Item not removed. Please try again.");
                }
                catch (Exception)
                {
                    DependencyService.Get<IMessage>().ShortAlert(App.ChkConnection() ? "Item not removed. Please try again." : "No Net Connection.");
                }
                GetCart();
            }
            // Cleared only after the dialog and any request complete, so taps during that time are
            // ignored.
            isTap = false;
        }

        private async void OnCheckout(object sender, EventArgs e)
        {
            if (isTap) { return; }
            isTap = true;
            if (await DisplayAlert(App.pTitle, "Do you want to confirm the order?", "Yes", "No"))
            {
                try
                {
                    // Confirms the whole cart for this device; no line data is sent.
                    var response = await _client.GetStringAsync(App.pUrl + "ConfirmOrder.aspx?unid=" + App.pDeviceId);
                    var obj = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(response);
                    // On success the server also returns ORDNO. Json.NET gives integers in an
                    // object dictionary as long, so it is converted. On failure the server's own
                    // "message" text is shown instead.
                    if (byte.Parse(obj[0]["result"].ToString()) == 1)
                        DependencyService.Get<IMessage>().ShortAlert("Order No. " + Convert.ToInt32(obj[0]["ORDNO"]) + " placed successfully.");
                    else
                        DependencyService.Get<IMessage>().ShortAlert(obj[0]["message"].ToString());
                }
                catch (Exception)
                {
                    DependencyService.Get<IMessage>().ShortAlert(App.ChkConnection() ? "Order not placed. Please try again." : "No Net Connection.");
                }
                // Reloads after any outcome of a Yes answer, whether the order was placed or not.
                GetCart();
            }
            isTap = false;
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            booking.IsVisible = false;
        }

        /// <summary>
        /// Back first closes an open edit overlay, then pops this page if something lies below it.
        /// As the root page, it instead replaces the main page with a new AppShell.
        /// </summary>
        private async void GoBack()
        {
            if (booking.IsVisible)
            {
                booking.IsVisible = false;
            }
            else if (Navigation.NavigationStack.Count > 1)
            {
                await Navigation.PopAsync();
            }
            else
            {
                Application.Current.MainPage = new AppShell();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            GoBack();
            // Returning true stops the platform's default back handling, so GoBack alone decides.
            return true;
        }

        private void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap) { return; }
            isTap = true;
            // Replaces the whole main page, which discards the current navigation stack.
            Application.Current.MainPage = new AppShell();
            // The guard covers only this synchronous assignment, so it resets right away.
            isTap = false;
        }

        private sealed partial class CartItemTemplate
        {
            /// <summary>
            /// Builds one cart row in code. Each control is bound by property name to the row's
            /// object, and the buttons are hooked to the outer page's handlers.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var normalFont = (string)FindResource("NormalFont");
                var stringNull = (IValueConverter)FindResource("stringNull");
                var titleColor = (Color)FindResource("titleColor");
                var titleColor3 = (Color)FindResource("titleColor3");

                // Images are cached in memory. The loading and error placeholders cover slow or
                // missing image names.
                var itemImage = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HeightRequest = 100,
                    WidthRequest = 100,
                    DownsampleToViewSize = true,
                    Margin = new Thickness(5, 0, 0, 0),
                    LoadingPlaceholder = "loading.png",
                    ErrorPlaceholder = "noimg.png",
                    BitmapOptimizations = false,
                    Aspect = Aspect.AspectFit,
                    CacheType = CacheType.Memory,
                    CacheDuration = TimeSpan.FromDays(300)
                };
                itemImage.SetBinding(CachedImage.SourceProperty, "IMAGENAME");
                // Visibility comes from PRDSTATUS through the stringNull converter with parameter
                // "N". The Edit button uses the same binding, so both show or hide together.
                itemImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("PRDSTATUS", converter: stringNull, converterParameter: "N"));

                var nameLabel = new Label
                {
                    Font = Font.SystemFontOfSize(18),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Black,
                    FontFamily = normalFont
                };
                nameLabel.SetBinding(Label.TextProperty, "PRD_NAME");

                var codeLabel = new Label
                {
                    Font = Font.SystemFontOfSize(14),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontFamily = normalFont,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                codeLabel.SetBinding(Label.TextProperty, new Binding("PRD_CODE", stringFormat: "Code: {0}"));

                var dateLabel = new Label
                {
                    Font = Font.SystemFontOfSize(14),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    FontFamily = normalFont,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                dateLabel.SetBinding(Label.TextProperty, new Binding("BILLDATE", stringFormat: "Date: {0}"));

                var qtyLabel = new Label
                {
                    Font = Font.SystemFontOfSize(14),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontFamily = normalFont,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(5, 0, 0, 0)
                };
                // QTY is shown with a trailing "=" before QUANTITY and the unit. Example: "2 ="
                // then "24" then "PCS".
                qtyLabel.SetBinding(Label.TextProperty, new Binding("QTY", stringFormat: "{0} ="));

                var quantityLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontFamily = normalFont,
                    TextColor = Color.Black
                };
                quantityLabel.SetBinding(Label.TextProperty, "QUANTITY");

                var unitLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    FontFamily = normalFont,
                    TextColor = Color.Black
                };
                unitLabel.SetBinding(Label.TextProperty, "PRD_UNIT");

                var quantityLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { qtyLabel, quantityLabel, unitLabel }
                };

                var remarksLabel = new Label
                {
                    FontFamily = normalFont
                };
                remarksLabel.SetBinding(Label.TextProperty, new Binding("REMARKS", stringFormat: "Remarks : {0}"));
                // The remarks label's visibility is bound to REMARKS through the stringNull
                // converter, separately from its text.
                remarksLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("REMARKS", converter: stringNull));

                var editButton = new Button
                {
                    Text = "Edit",
                    TextColor = titleColor,
                    FontFamily = normalFont,
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 20,
                    BorderColor = titleColor,
                    BorderWidth = 1
                };
                Grid.SetColumn(editButton, 0);
                // Bound to "." so the button carries the whole row object, which OnMore casts back
                // to OrderDet.
                editButton.Clicked += root.OnMore;
                editButton.SetBinding(Button.CommandParameterProperty, ".");
                editButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("PRDSTATUS", converter: stringNull, converterParameter: "N"));

                var removeButton = new Button
                {
                    Text = "Remove",
                    BackgroundColor = Color.Transparent,
                    TextColor = Color.Crimson,
                    FontFamily = normalFont,
                    BorderColor = Color.Crimson,
                    CornerRadius = 20,
                    BorderWidth = 1
                };
                Grid.SetColumn(removeButton, 1);
                removeButton.Clicked += root.OnRemove;
                removeButton.SetBinding(Button.CommandParameterProperty, ".");

                // Both columns take the same star share, so Edit and Remove split the width
                // equally.
                var buttonGrid = new Grid
                {
                    ColumnSpacing = 10,
                    Padding = 5,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = 5,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) }
                    }
                };
                buttonGrid.Children.Add(editButton);
                buttonGrid.Children.Add(removeButton);

                var detailsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(10, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Spacing = 0,
                    Children = { nameLabel, codeLabel, dateLabel, quantityLayout, remarksLabel, buttonGrid }
                };

                var itemTemplate = new Frame
                {
                    IsClippedToBounds = true,
                    HasShadow = false,
                    Padding = new Thickness(0),
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 20,
                    OutlineColor = titleColor3,
                    Margin = new Thickness(5),
                    Content = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = 5,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        Spacing = 1,
                        Children = { itemImage, detailsLayout }
                    }
                };

                // Wrapped in a ViewCell, the form the list's item template returns.
                return new ViewCell { View = itemTemplate };
            }

            /// <summary>
            /// Checks parentValues in order, and the first VisualElement whose Resources holds the
            /// key supplies the value. If none does, the application-level dictionary is used.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                return Application.Current.Resources[key];
            }
        }
    }
}
