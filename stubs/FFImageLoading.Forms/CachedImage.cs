// Stand-in for the FFImageLoading.Forms package, which no registry serves here: only the members this app calls.
using System;
using System.Globalization;
using FFImageLoading.Cache;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    // An Image that the real package loads and caches; here it is a plain Image that keeps its settings.
    public class CachedImage : Image
    {
        public ImageSource LoadingPlaceholder { get; set; }
        public ImageSource ErrorPlaceholder { get; set; }
        public bool DownsampleToViewSize { get; set; }
        public bool BitmapOptimizations { get; set; }

        // XAML writes the duration as a number of days, e.g. CacheDuration="500".
        [TypeConverter(typeof(DaysConverter))]
        public TimeSpan? CacheDuration { get; set; }

        public CacheType CacheType { get; set; } = CacheType.All;
    }

    // Reads a number as that many days; other text as a TimeSpan ("1.02:00:00").
    public class DaysConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double days))
                return TimeSpan.FromDays(days);
            return TimeSpan.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
