/*
 * Display-only converter for amount bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GARSALIX.Services
{
    // Formats an amount through App.ConvertText("N", value, parameter).
    public class CurConverter : IValueConverter
    {
        /// <summary>
        /// A null ConverterParameter stays null; any other is passed as its ToString text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return App.ConvertText("N", value, parameter?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws, so use it only on one-way bindings.
            throw new NotImplementedException();
        }
    }
}
