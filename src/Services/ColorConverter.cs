using System;
using System.Globalization;
using Xamarin.Forms;

namespace GARSALIX.Services
{
    // A line's STATUS to the colour of its remarks: cancelled or rejected red, none black, else blue.
    public class ColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var status = value?.ToString() ?? "";
            if (string.IsNullOrWhiteSpace(status))
                return Color.Black;
            if (status.IndexOf("cancel", StringComparison.OrdinalIgnoreCase) >= 0 || status.IndexOf("reject", StringComparison.OrdinalIgnoreCase) >= 0)
                return Color.FromHex("#E60B00");
            return Color.FromHex("#235882");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
