/*
 * Calls the app's value converters and App.ConvertText directly with the invariant culture, and
 * compares their results to fixed booleans, strings and colours. No page or server is involved.
 */
using System.Globalization;
using GARSALIX;
using GARSALIX.Services;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    // The app's own value converters (App.xaml's stringNull, Amount, ColorConvert) and App.ConvertText: the rules the pages bind through.
    public class ConverterTests
    {
        /// <summary>
        /// Rows traced: with no parameter, any non-empty text is true. With "N", any number but 0
        /// is true and empty text is false. With "N1", only 1 is true.
        /// </summary>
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

        [Fact]
        public void ConvertText_formats_amounts_and_day_month_year_dates()
        {
            Assert.Equal("₹1,234.00", App.ConvertText("N", 1234m, "Amt"));
            // DbCr drops the sign and marks a positive amount Cr, and a negative amount or zero
            // Db.
            Assert.Equal("₹500.00 Cr", App.ConvertText("N", 500m, "DbCr"));
            Assert.Equal("₹500.00 Db", App.ConvertText("N", -500m, "DbCr"));
            Assert.Equal("₹0.00 Db", App.ConvertText("N", 0m, "DbCr"));
            // Num0 rounds to whole units, so 1234567.8 becomes 12,34,568 with Indian grouping. An
            // empty format gives two decimals and no grouping.
            Assert.Equal("12,34,568", App.ConvertText("N", 1234567.8m, "Num0"));
            Assert.Equal("1234.50", App.ConvertText("N", 1234.5m, ""));
            // For dates, "Dt" turns dd-MM-yyyy into dd/MM/yy and an empty format spells out the
            // month. A kind other than N or D gives an empty string.
            Assert.Equal("05/03/24", App.ConvertText("D", "05-03-2024", "Dt"));
            Assert.Equal("05 Mar 2024", App.ConvertText("D", "05-03-2024", ""));
            Assert.Equal("2024/03/05", App.ConvertText("D", "2024/03/05", "Dt"));   // not day-month-year: as it is
            Assert.Equal("", App.ConvertText("X", "05-03-2024", "Dt"));
        }
    }
}
