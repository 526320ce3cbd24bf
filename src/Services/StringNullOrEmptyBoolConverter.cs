using System;
using System.Globalization;
using Xamarin.Forms;

namespace GARSALIX.Services
{
    // No parameter: true when the value's text is not empty; "N": true when it is a number other
    // than 0; "N1": true when it is the number 1.
    public class StringNullOrEmptyBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString();
            if (parameter == null)
                return !string.IsNullOrWhiteSpace(text);
            decimal.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal number);
            if (parameter.ToString() == "N1")
                return number == 1;
            return number != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
