using System.Globalization;
using GARSALIX.Services;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    // The app's own value converters (App.xaml's stringNull, Amount, ColorConvert): the rules the pages bind through.
    public class ConverterTests
    {
        [Theory]
        [InlineData(null, null, false)]
        [InlineData("", null, false)]
        [InlineData("blue lids", null, true)]
        [InlineData(0, "N", false)]
        [InlineData(48, "N", true)]
        [InlineData("", "N", false)]
        [InlineData(1, "N1", true)]
        [InlineData(2, "N1", false)]
        [InlineData(0, "N1", false)]
        public void StringNull_tells_text_a_number_not_0_or_the_number_1(object value, string parameter, bool expected) =>
            Assert.Equal(expected, new StringNullOrEmptyBoolConverter().Convert(value, typeof(bool), parameter, CultureInfo.InvariantCulture));

        [Theory]
        [InlineData(1234567.8, "Amt", "₹12,34,567.80")]
        [InlineData(1234567.8, "Num0", "12,34,568")]
        [InlineData(250.0, "DbCr", "₹250.00 Cr")]
        [InlineData(-250.0, "DbCr", "₹250.00 Db")]
        [InlineData(12.5, "", "12.50")]
        public void Amount_formats_rupees_in_Indian_grouping(double value, string parameter, string expected) =>
            Assert.Equal(expected, new CurConverter().Convert(value, typeof(string), parameter, CultureInfo.InvariantCulture));

        [Theory]
        [InlineData("Cancelled", "#E60B00")]
        [InlineData("REJECTED by party", "#E60B00")]
        [InlineData("", "#000000")]
        [InlineData(null, "#000000")]
        [InlineData("Dispatched", "#235882")]
        public void ColorConvert_colours_a_status(string status, string hex) =>
            Assert.Equal(Color.FromHex(hex), new ColorConverter().Convert(status, typeof(Color), null, CultureInfo.InvariantCulture));
    }
}
