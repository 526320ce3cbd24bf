/*
 * Builds a data template that turns each bound item into a cell showing that item's image, loaded
 * and cached by FFImageLoading, with taps routed to this page's TapGestureRecognizer_Tapped
 * handler.
 */
#pragma warning disable XFA001 // Prefer NameScope.FindByName when working with templates.

using System;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARSALIX.Views
{
    public partial class PDetail : ContentPage
    {
        private DataTemplate CreateImageTemplate()
        {
            // The factory runs once per cell the template creates, so each cell gets its own image
            // and gesture recognizer.
            return new DataTemplate(() =>
            {
                var image = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    DownsampleToViewSize = true,
                    LoadingPlaceholder = "more.png",
                    ErrorPlaceholder = "noimg.png",
                    Margin = new Thickness(0, 0, 0, 45),
                    BitmapOptimizations = false,
                    Aspect = Aspect.AspectFit,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    CacheDuration = TimeSpan.FromDays(500),
                    HeightRequest = 400
                };
                // The path resolves against each cell's binding context, so every cell shows its
                // own item's PRD_IMG.
                image.SetBinding(CachedImage.SourceProperty, "PRD_IMG");

                var tap = new TapGestureRecognizer();
                // All cells share this single handler.
                tap.Tapped += TapGestureRecognizer_Tapped;
                image.GestureRecognizers.Add(tap);

                return new ViewCell { View = image };
            });
        }
    }
}
