/*
 * Checks the Search tab for a signed-in user: results are listed as numbered rows with code,
 * category and sub-category, a row opens its product page, and empty or unmatched text each get
 * their own message.
 */
using Xunit;

namespace Tests
{
    public class SearchTests : AppTest
    {
        [Fact]
        public void Search_lists_the_products_found_and_opens_PDetail_on_one()
        {
            SignIn();
            Do("tab Search");
            // "note" matches the two notebooks, listed in this order.
            Do("type searchText note");
            var found = Do("tap Search");
            Assert.Contains("-- Products --\n1. Long Notebook 172 Pages | Code: P108 | Category : Stationery | Sub Category : Notebooks\n"
                + "2. Spiral Notebook A5 | Code: P109 | Category : Stationery | Sub Category : Notebooks\n", found);

            var detail = Do("row 2");
            Assert.StartsWith("Spiral Notebook A5\n", detail);
            Assert.Contains("P109", detail);
            Assert.Contains("2/2", detail);    // the product among the two results
        }

        [Fact]
        public void Search_asks_for_text_and_says_when_nothing_is_found()
        {
            SignIn();
            Do("tab Search");
            // Searching with empty text raises an alert, which must be dismissed before typing.
            Assert.Contains("Please enter Search Text.", Do("tap Search"));
            Do("answer Ok");
            Do("type searchText zzz");
            var none = Do("tap Search");
            Assert.Contains("No Items present for this criteria", none);
            Assert.DoesNotContain("-- Products --", none);
        }
    }
}
