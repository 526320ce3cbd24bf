/*
 * Builds in code the item template for the product detail page: a scrolling table of product
 * fields above a bar with two buttons. Each time the template is instantiated, its factory creates
 * a new set of controls bound by property name, such as PRD_NAME, CODE and BOX, to whatever item
 * becomes that view's BindingContext. Colors, fonts and a converter are fetched by key through
 * GetStaticResource, which checks the page's resources before the application's. The buttons only
 * forward taps to the page's Button_Clicked and Button_Clicked_2 handlers.
 */
using GARSALIX.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Security;
using GARSALIX.Services;
using System.Runtime.Serialization.Json;
using Plugin.Connectivity;
using PanCardView;

using Newtonsoft.Json.Linq;
using Plugin.DeviceInfo;

using Xamarin.Essentials;
using FFImageLoading.Forms;
using System.Net.Http;

namespace GARSALIX.Views
{
    public partial class PDetail : ContentPage
    {
        /// <summary>
        /// The lambda runs once per realized item, so the local helper functions return new
        /// controls on every call; a view can have only one parent, so no separator or label may be
        /// shared between rows or items.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            DataTemplate template = new Xamarin.Forms.DataTemplate(() =>
            {
                BoxView Separator()
                {
                    return new BoxView
                    {
                        HeightRequest = 1,
                        Color = (Color)GetStaticResource("GrayColor")
                    };
                }

                Label Caption(string text)
                {
                    return new Label
                    {
                        Text = text,
                        FontSize = 12,
                        FontFamily = (string)GetStaticResource("NormalFont")
                    };
                }

                // The binding path is resolved against the item's BindingContext, not the page;
                // EndAndExpand pushes the value to the right end of its horizontal row, away from
                // the caption.
                Label Value(string path)
                {
                    var label = new Label
                    {
                        FontSize = 14,
                        TextColor = Color.Black,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        FontFamily = (string)GetStaticResource("BoldFont")
                    };
                    label.SetBinding(Label.TextProperty, path);
                    return label;
                }

                // Unlike Value, no FontSize is set, so the platform default size applies; it is
                // used for the carton-quantity and unit rows.
                Label CenteredValue(string path)
                {
                    var label = new Label
                    {
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        TextColor = Color.Black,
                        FontFamily = (string)GetStaticResource("BoldFont"),
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    label.SetBinding(Label.TextProperty, path);
                    return label;
                }

                // Each call returns a new Binding so the carton row and its separator can each
                // take one. The "stringNull" converter gets the BOX value and the parameter "N",
                // and its result decides whether those two views are visible.
                Binding BoxVisibleBinding()
                {
                    return new Binding("BOX",
                        converter: (IValueConverter)GetStaticResource("stringNull"),
                        converterParameter: "N");
                }

                // Fixed 400 by 60 size with at most 3 lines keeps long product names from changing
                // the card's height.
                var nameLabel = new Label
                {
                    FontSize = 18,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    FontFamily = (string)GetStaticResource("BoldFont"),
                    MaxLines = 3,
                    WidthRequest = 400,
                    HeightRequest = 60
                };
                nameLabel.SetBinding(Label.TextProperty, "PRD_NAME");

                var cartonRow = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { Caption("Per CArton Qty"), CenteredValue("BOX") }
                };
                // The carton row and the separator below it share the same BOX-driven visibility,
                // so they hide or show together and leave no stray divider.
                cartonRow.SetBinding(VisualElement.IsVisibleProperty, BoxVisibleBinding());

                var cartonSeparator = Separator();
                cartonSeparator.SetBinding(VisualElement.IsVisibleProperty, BoxVisibleBinding());

                var details = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(25, 10, 25, 10),
                    Children =
                    {
                        nameLabel,
                        Separator(),
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { Caption("CODE "), Value("PRD_CODE") }
                        },
                        Separator(),
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { Caption("CATEGORY "), Value("CATEGORY") }
                        },
                        Separator(),
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { Caption("SUB CATEGORY "), Value("SUBCATG") }
                        },
                        Separator(),
                        cartonRow,
                        cartonSeparator,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { Caption("Unit"), CenteredValue("PRD_UNIT") }
                        },
                        Separator()
                    }
                };

                // The TableView provides scrolling. HasUnevenRows lets the single ViewCell take
                // the measured height of the details stack instead of a fixed row height.
                var tableView = new TableView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HasUnevenRows = true,
                    Root = new TableRoot
                    {
                        new TableSection
                        {
                            new ViewCell
                            {
                                View = new StackLayout
                                {
                                    Orientation = StackOrientation.Vertical,
                                    Margin = new Thickness(0),
                                    Spacing = 0,
                                    VerticalOptions = LayoutOptions.FillAndExpand,
                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                    Children = { details }
                                }
                            }
                        }
                    }
                };

                // The two 0.5 star columns split the width equally. The -2 margin lets the
                // 150-unit bar extend slightly past the edges, and EndAndExpand keeps it at the
                // bottom of the outer stack.
                var buttonGrid = new Grid
                {
                    ColumnSpacing = 2,
                    Padding = new Thickness(0),
                    BackgroundColor = (Color)GetStaticResource("titleColor6"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(-2),
                    HeightRequest = 150,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) }
                    }
                };

                // This button starts hidden and nothing in this template makes it visible again,
                // so on creation it takes no visible space in column 0.
                var moreDetailsButton = new Button
                {
                    Text = "More Details",
                    BackgroundColor = (Color)GetStaticResource("titleColor5"),
                    TextColor = Color.White,
                    FontFamily = (string)GetStaticResource("BoldFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    IsVisible = false
                };
                moreDetailsButton.Clicked += Button_Clicked;
                Grid.SetColumn(moreDetailsButton, 0);
                buttonGrid.Children.Add(moreDetailsButton);

                var bookNowButton = new Button
                {
                    Text = "Book Now",
                    BackgroundColor = (Color)GetStaticResource("titleColor5"),
                    TextColor = Color.White,
                    FontFamily = (string)GetStaticResource("BoldFont"),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                bookNowButton.Clicked += Button_Clicked_2;
                // Spanning both columns from column 0 makes Book Now fill the whole width of the
                // bar.
                Grid.SetColumn(bookNowButton, 0);
                Grid.SetColumnSpan(bookNowButton, 2);
                buttonGrid.Children.Add(bookNowButton);

                // The table and the button bar are stacked vertically. Both expand, and the bar's
                // EndAndExpand setting holds it at the bottom.
                return new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children = { tableView, buttonGrid }
                };
            });
            return template;
        }

        /// <summary>
        /// Looks up a resource by key, first in the page's own dictionary and then in the
        /// application's. A key that neither dictionary holds makes the application dictionary's
        /// indexer throw KeyNotFoundException. Callers cast the result directly, so a value of the
        /// wrong type throws InvalidCastException when the template runs.
        /// </summary>
        object GetStaticResource(string key)
        {
            object value;
            // The null check lets a page with no page-level dictionary fall through to the
            // application resources.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            // Application.Current must already be set, which holds whenever a page is being built
            // inside a running Forms application.
            return Application.Current.Resources[key];
        }
    }
}
