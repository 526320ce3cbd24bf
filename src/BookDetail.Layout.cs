/*
 * Builds the page in code: a Shell title bar with title, cart badge and home icon, then a header,
 * product list and hidden empty-state frame, under a loading overlay.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using FFImageLoading.Forms;

namespace GARSALIX.Views
{
    public partial class BookDetail : ContentPage
    {
        Label title1;
        Frame fcart;
        Label cart;
        Label username;
        Label billdate;
        ListView lstBook;
        Frame nocart;
        /// <summary>
        /// Added to the root after the main stack, so when shown it covers the whole page with
        /// translucent gray and a centered spinner.
        /// </summary>
        ContentView popup;
        ActivityIndicator activityIndicator;

        void InitializeComponent()
        {
            Shell.SetTabBarIsVisible(this, false);

            title1 = new Label
            {
                Text = "",
                Style = (Style)Application.Current.Resources["tabTitle"]
            };
            Grid.SetColumn(title1, 0);

            var cartImage = new Image
            {
                Source = "cart.png",
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 34.6,
                WidthRequest = 34.6
            };
            AbsoluteLayout.SetLayoutBounds(cartImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(cartImage, AbsoluteLayoutFlags.All);

            cart = new Label
            {
                FontSize = 10,
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                WidthRequest = 18,
                HeightRequest = 18
            };

            var cartBadge = new StackLayout
            {
                BackgroundColor = (Color)Application.Current.Resources["CartColor"]
            };
            cartBadge.Children.Add(cart);

            fcart = new Frame
            {
                HasShadow = false,
                CornerRadius = 10,
                IsClippedToBounds = true,
                BorderColor = (Color)Application.Current.Resources["CartColor"],
                Padding = new Thickness(0),
                Content = cartBadge
            };
            AbsoluteLayout.SetLayoutBounds(fcart, new Rectangle(0.9, -0.1, -1, -1));
            AbsoluteLayout.SetLayoutFlags(fcart, AbsoluteLayoutFlags.PositionProportional);

            var cartLayout = new AbsoluteLayout
            {
                WidthRequest = 36
            };
            var cartTap = new TapGestureRecognizer();
            cartTap.Tapped += Cart_Clicked;
            cartLayout.GestureRecognizers.Add(cartTap);
            cartLayout.Children.Add(cartImage);
            cartLayout.Children.Add(fcart);

            var homeImage = new Image
            {
                Source = "home.png",
                Aspect = Aspect.AspectFit,
                HeightRequest = 34.6,
                WidthRequest = 34.6
            };
            var homeTap = new TapGestureRecognizer();
            homeTap.Tapped += Home_Clicked;
            homeImage.GestureRecognizers.Add(homeTap);

            var iconStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            Grid.SetColumn(iconStack, 1);
            iconStack.Children.Add(cartLayout);
            iconStack.Children.Add(homeImage);

            var titleGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 0, 2, 0),
                ColumnSpacing = 1,
                Padding = new Thickness(5)
            };
            Grid.SetRow(titleGrid, 0);
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.4, GridUnitType.Star) });
            titleGrid.Children.Add(title1);
            titleGrid.Children.Add(iconStack);
            Shell.SetTitleView(this, titleGrid);

            username = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = (string)Application.Current.Resources["BoldFont"]
            };

            billdate = new Label
            {
                FontSize = 14,
                TextColor = Color.Black,
                FontFamily = (string)Application.Current.Resources["BoldFont"]
            };

            var headerStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(5),
                Spacing = 2
            };
            headerStack.Children.Add(username);
            headerStack.Children.Add(billdate);

            var separator = new BoxView
            {
                HeightRequest = 2,
                Color = (Color)Application.Current.Resources["GrayColor"]
            };

            lstBook = new ListView
            {
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                Footer = "",
                ItemTemplate = new DataTemplate(CreateProductCell)
            };

            var noBookingLabel = new Label
            {
                Text = "No Booking Details available",
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                FontFamily = (string)Application.Current.Resources["BoldFont"]
            };

            var noBookingStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1
            };
            noBookingStack.Children.Add(noBookingLabel);

            nocart = new Frame
            {
                IsClippedToBounds = true,
                HasShadow = false,
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                IsVisible = false,
                BorderColor = Color.Gray,
                Margin = new Thickness(10),
                Content = noBookingStack
            };

            var mainStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0
            };
            AbsoluteLayout.SetLayoutBounds(mainStack, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainStack, AbsoluteLayoutFlags.All);
            mainStack.Children.Add(headerStack);
            mainStack.Children.Add(separator);
            mainStack.Children.Add(lstBook);
            mainStack.Children.Add(nocart);

            activityIndicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                IsRunning = true
            };
            AbsoluteLayout.SetLayoutBounds(activityIndicator, new Rectangle(0.5, 0.5, 100, 100));
            AbsoluteLayout.SetLayoutFlags(activityIndicator, AbsoluteLayoutFlags.PositionProportional);

            popup = new ContentView
            {
                BackgroundColor = Color.FromRgba(128, 128, 128, 192),
                Padding = new Thickness(10, 0),
                IsVisible = false,
                Content = activityIndicator
            };
            AbsoluteLayout.SetLayoutBounds(popup, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(popup, AbsoluteLayoutFlags.All);

            var root = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            root.Children.Add(mainStack);
            root.Children.Add(popup);

            Content = root;
        }

    }
}
