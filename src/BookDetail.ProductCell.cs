/*
 * Builds in code a list cell for one product record. A rounded outer frame holds a serial-number
 * badge above a row that pairs a cached product image with a column of captioned values. Every
 * shown value comes from a binding by property name on the cell's binding context, so one cell
 * layout serves any record. Colours, font families and converters are fetched by key through
 * FindResource, which looks in the page's resources before the application's. Visibility of the
 * image and of the quantity, status and remarks rows is set by the converter stored under
 * "stringNull".
 */
using GARSALIX.Models;
using FFImageLoading.Forms;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARSALIX.Views
{
    public partial class BookDetail : ContentPage
    {
        /// <summary>
        /// Looks in the page's own resources first, checking for null before calling TryGetValue.
        /// Otherwise it falls back to the application-wide dictionary. That dictionary's indexer
        /// throws KeyNotFoundException when the key is in neither place, so every key used below
        /// must exist in one of them.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private Span CreateTextSpan(string text, string fontKey)
        {
            // The fixed caption part of a label. The cast from the looked-up resource throws if
            // the font key holds anything other than a string.
            return new Span
            {
                Text = text,
                FontFamily = (string)FindResource(fontKey)
            };
        }

        private Span CreateBoundSpan(string path, string fontKey)
        {
            var span = new Span { FontFamily = (string)FindResource(fontKey) };
            // The span's text follows the named property of whatever binding context the span
            // receives from its label, which comes from the cell.
            span.SetBinding(Span.TextProperty, path);
            return span;
        }

        private Label CreateOptionalLabel(string caption, string path)
        {
            // The label starts with no text, and callers assign FormattedText afterwards. Only its
            // visibility is bound here: it follows the same property as its value span, passed
            // through the "stringNull" converter with no parameter.
            var label = new Label { Font = Font.SystemFontOfSize(14) };
            label.SetBinding(VisualElement.IsVisibleProperty,
                new Binding(path, converter: (IValueConverter)FindResource("stringNull")));
            return label;
        }

        private ViewCell CreateProductCell()
        {
            // Clipping to bounds lets the 20-unit corner radius trim the children. Zero padding
            // lets the badge and the image row reach the outline.
            var cellFrame = new Frame
            {
                IsClippedToBounds = true,
                HasShadow = false,
                Padding = new Thickness(0),
                BackgroundColor = Color.Transparent,
                CornerRadius = 20,
                OutlineColor = (Color)FindResource("titleColor3"),
                Margin = new Thickness(10)
            };

            var root = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0),
                Spacing = 1
            };

            // Serial number badge
            var badgeLayout = new StackLayout
            {
                Margin = new Thickness(-30, -25, 0, 0),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            // The badge's parent layout has a negative top-left margin of (-30, -25), which pulls
            // the badge up and left past the outer frame's edge. The frame itself sets
            // IsClippedToBounds to false.
            var badgeFrame = new Frame
            {
                IsClippedToBounds = false,
                HasShadow = false,
                Padding = new Thickness(5),
                BackgroundColor = (Color)FindResource("titleColor"),
                CornerRadius = 15,
                OutlineColor = (Color)FindResource("titleColor3"),
                Margin = new Thickness(10)
            };

            var serialText = new FormattedString();
            // The leading spaces are part of the literal and pad the caption inside the badge. The
            // serial number itself is bound to SER_NO.
            serialText.Spans.Add(CreateTextSpan("     Sr. No.: ", "BoldFont"));
            serialText.Spans.Add(CreateBoundSpan("SER_NO", "BoldFont"));

            var serialLabel = new Label
            {
                FontSize = 14,
                TextColor = Color.White,
                Margin = new Thickness(10, 10, 5, 2),
                BackgroundColor = (Color)FindResource("titleColor"),
                FormattedText = serialText
            };

            badgeFrame.Content = serialLabel;
            badgeLayout.Children.Add(badgeFrame);
            root.Children.Add(badgeLayout);

            // Product image and details
            var productLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(3),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 1,
                Margin = new Thickness(0)
            };

            // Downsampling decodes the bitmap near its 75×75 request size. The loading and error
            // placeholders are local files, and fetched images stay cached for 100 days.
            var productImage = new CachedImage
            {
                WidthRequest = 75,
                HeightRequest = 75,
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                DownsampleToViewSize = true,
                LoadingPlaceholder = ImageSource.FromFile("loading.png"),
                ErrorPlaceholder = ImageSource.FromFile("noimg.png"),
                BitmapOptimizations = false,
                CacheDuration = TimeSpan.FromDays(100)
            };
            productImage.SetBinding(CachedImage.SourceProperty, "IMAGENAME");
            // Unlike the text rows, the image's visibility depends on PRDSTATUS rather than on its
            // own source. It passes through the same converter with "N1" as the converter
            // parameter.
            productImage.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("PRDSTATUS", converter: (IValueConverter)FindResource("stringNull"), converterParameter: "N1"));
            productLayout.Children.Add(productImage);

            var detailLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };

            // The name has no caption span. Word wrapping lets long names take several lines
            // inside the detail column.
            var nameSpan = CreateBoundSpan("PRD_NAME", "BoldFont");
            nameSpan.TextColor = Color.Black;
            var nameText = new FormattedString();
            nameText.Spans.Add(nameSpan);
            detailLayout.Children.Add(new Label
            {
                Font = Font.SystemFontOfSize(14),
                LineBreakMode = LineBreakMode.WordWrap,
                FormattedText = nameText
            });

            var codeSpan = CreateBoundSpan("PRD_CODE", "BoldFont");
            codeSpan.TextColor = Color.Black;
            var codeText = new FormattedString();
            codeText.Spans.Add(CreateTextSpan("CODE : ", "NormalFont"));
            codeText.Spans.Add(codeSpan);
            detailLayout.Children.Add(new Label
            {
                Font = Font.SystemFontOfSize(14),
                LineBreakMode = LineBreakMode.WordWrap,
                FormattedText = codeText
            });

            // Each optional row follows one pattern. A NormalFont caption span and a black
            // BoldFont value span share one label, and that label's visibility is bound to the
            // same property as its value.
            var qtyLabel = CreateOptionalLabel("QTY : ", "QTY");
            var qtySpan = CreateBoundSpan("QTY", "BoldFont");
            qtySpan.TextColor = Color.Black;
            var qtyText = new FormattedString();
            qtyText.Spans.Add(CreateTextSpan("QTY : ", "NormalFont"));
            qtyText.Spans.Add(qtySpan);
            qtyLabel.FormattedText = qtyText;
            detailLayout.Children.Add(qtyLabel);

            var quantityLabel = CreateOptionalLabel("Quantity : ", "QUANTITY");
            var quantitySpan = CreateBoundSpan("QUANTITY", "BoldFont");
            quantitySpan.TextColor = Color.Black;
            var quantityText = new FormattedString();
            quantityText.Spans.Add(CreateTextSpan("Quantity : ", "NormalFont"));
            quantityText.Spans.Add(quantitySpan);
            quantityLabel.FormattedText = quantityText;
            detailLayout.Children.Add(quantityLabel);

            var statusLabel = CreateOptionalLabel("Status : ", "STATUS");
            var statusSpan = CreateBoundSpan("STATUS", "BoldFont");
            // Status values use the theme colour titleColor instead of black, so they stand out
            // from the other rows.
            statusSpan.TextColor = (Color)FindResource("titleColor");
            var statusText = new FormattedString();
            statusText.Spans.Add(CreateTextSpan("Status : ", "NormalFont"));
            statusText.Spans.Add(statusSpan);
            statusLabel.FormattedText = statusText;
            detailLayout.Children.Add(statusLabel);

            var remarksLabel = CreateOptionalLabel("Remarks : ", "REMARKS");
            var remarksSpan = CreateBoundSpan("REMARKS", "BoldFont");
            // The remarks colour is bound to STATUS, not REMARKS, so the converter stored as
            // "ColorConvert" picks the colour from the record's status. Remarks change colour when
            // the status changes.
            remarksSpan.SetBinding(Span.TextColorProperty,
                new Binding("STATUS", converter: (IValueConverter)FindResource("ColorConvert")));
            var remarksText = new FormattedString();
            remarksText.Spans.Add(CreateTextSpan("Remarks : ", "NormalFont"));
            remarksText.Spans.Add(remarksSpan);
            remarksLabel.FormattedText = remarksText;
            detailLayout.Children.Add(remarksLabel);

            productLayout.Children.Add(detailLayout);
            root.Children.Add(productLayout);

            cellFrame.Content = root;

            // Each call builds a new view tree, so no controls are shared between cells.
            return new ViewCell { View = cellFrame };
        }
    }
}
