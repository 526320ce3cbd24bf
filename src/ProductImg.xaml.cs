/*
 * Shows a product's photos in a carousel page titled with the product name. The photos come either
 * as a list of photo records or as a single image name wrapped into a one-item list. Both data
 * constructors bind that list to the carousel, and swipes on the zoom container step through it. A
 * shared tap flag keeps the back and home actions from running twice while one is in progress.
 */
using GARSALIX.Models;
using GARSALIX.Services;
using PanCardView;
using Plugin.DeviceInfo;
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductImg : ContentPage
    {
        /// <summary>
        /// Set while a back or home action runs; both handlers return early while it is set, so a
        /// second tap during PopAsync does not pop a further page.
        /// </summary>
        bool isTap = false;
        string prd_code, prd_name;
        List<PrdImg> images;
        int cIndex;
        HttpClient _client = new HttpClient();
        public ProductImg()
        {
            InitializeComponent();
        }
        public ProductImg(string rPrd_code, string rPrd_name, List<PrdImg> rImg)
        {
            InitializeComponent();
            prd_code = rPrd_code;
            prd_name = rPrd_name;
            Title = prd_name;
            title1.Text = prd_name;
            images = rImg;
            GetProduct();

        }
        public ProductImg(string rPrd_code, string rPrd_name,string rimgName)
        {
            InitializeComponent();
            prd_code = rPrd_code;
            prd_name = rPrd_name;
            Title = prd_name;
            title1.Text = prd_name;
            // Wraps the single image name so the carousel gets the same list shape as the list
            // constructor; one photo gives ItemsCount 1, so swipes keep the index at 0.
            images = new List<PrdImg> { new PrdImg { PRD_IMG = rimgName, PRD_CODE = rPrd_code } };
            GetProduct();

        }
        void GetProduct()
        {
            #region CarouselView
            cview.ItemsSource = images;
            // Holds the photo count, so three photos give 3.
            cIndex = images.Count;
            #endregion
        }

        async void Back_Tapped(object sender, EventArgs e)
        {
            if (isTap)
            {
                return;
            }
            isTap = true;
            await Navigation.PopAsync();
            isTap = false;
        }
        void PinchAndPanContainer_Swipe(System.Object sender, Xamarin.Forms.SwipedEventArgs e)
        {
            var currentindex = cview.SelectedIndex;

            // Carousel panning is disabled in the XAML, so swipes from the zoom container are the
            // only gesture that changes photos. A left swipe steps forward and a right swipe steps
            // back, clamped to the first and last photo because the carousel is not cyclical.
            if (e.Direction == SwipeDirection.Right && currentindex > 0)
            {
                currentindex--;
            }
            if (e.Direction == SwipeDirection.Left && currentindex < cview.ItemsCount - 1)
            {
                currentindex++;
            }
            cview.SelectedIndex = currentindex;
        }
        void Home_Clicked(object sender, EventArgs e)
        {
            if (isTap)
            {
                return;
            }
            isTap = true;
            // Swapping MainPage for a new shell starts from a fresh root instead of popping back
            // through the stack; the flag is cleared straight after because this call is not
            // awaited.
            Application.Current.MainPage = new AppShell();
            isTap = false;

        }

    }
}
