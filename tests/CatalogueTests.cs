/*
 * Walks the catalogue from Home's categories, through sub-categories and product lists, to a
 * product's card. It also checks the card's pictures, swipes, zoom page and specification panel.
 * Each list has a search box that filters by name without regard to case. The number after each
 * category or sub-category is its product count. The zoom and card pages are also opened directly
 * with their constructors, to see how they behave on a picture name, a picture list or a search
 * text alone.
 */
using System.Collections.Generic;
using GARSALIX.Models;
using GARSALIX.Views;
using Xunit;

namespace Tests
{
    public class CatalogueTests : AppTest
    {
        [Fact]
        public void Browsing_goes_from_categories_through_sub_categories_and_products_to_the_card()
        {
            var home = SignIn();
            Assert.Contains("1. Kitchenware | 05\n2. Stationery | 04\n3. Home Care | 03", home);
            // Filtered rows are renumbered from 1. Stationery, second on Home, is row 1 here, and
            // that is the row the next tap opens.
            var found = Do("type Search sTAT");
            Assert.Contains("1. Stationery | 04", found);
            Assert.DoesNotContain("Kitchenware", found);

            var subs = Do("row 1");
            Assert.StartsWith("Stationery", subs);
            Assert.Contains("1. Pens | 02\n2. Notebooks | 02", subs);
            subs = Do("type Search NOTE");
            Assert.Contains("1. Notebooks | 02", subs);
            Assert.DoesNotContain("Pens", subs);

            var products = Do("row 1");
            Assert.StartsWith("Notebooks", products);
            Assert.Contains("1. Long Notebook 172 Pages | Per Carton Pcs : 24 | Unit : pcs\n2. Spiral Notebook A5 | Per Carton Pcs : 36 | Unit : pcs", products);
            products = Do("type Search spiral");
            Assert.Contains("1. Spiral Notebook A5", products);
            Assert.DoesNotContain("Long Notebook", products);

            var card = Do("row 1");
            Assert.StartsWith("Spiral Notebook A5", card);
            Assert.Contains("CODE \nP109", card);
        }

        [Fact]
        public void The_card_shows_the_product_swipes_to_its_neighbour_and_opens_its_picture()
        {
            SignIn();
            Do("row 1");
            Do("row 1");
            var card = Do("row 1");
            Assert.StartsWith("Round Container 500 ml", card);
            Assert.Contains("(p101.png)\n1/3\n", card);    // the main picture, IMG1 and IMG2 (IMGYESNO3 is 0)
            Assert.Contains("Round Container 500 ml\nCODE \nP101\nCATEGORY \nKitchenware\nSUB CATEGORY \nContainers\nPer CArton Qty\n48\nUnit\npcs\n<Book Now>\n1/3", card);

            // The swipe is on the picture carousel (cview1), so it changes only the picture and
            // leaves the card on P101.
            card = Do("swipe left cview1");      // the product's second picture, IMG1
            Assert.Contains("(p101_1.png)\n2/3\n", card);
            Assert.Contains("CODE \nP101", card);
            // Tapping a picture opens it alone on the zoom page, counted 1/1. Back returns to the
            // same carousel position.
            Assert.StartsWith("Round Container 500 ml\n(p101_1.png)\n1/1", Do("tap p101_1.png"));
            Assert.Contains("(p101_1.png)\n2/3\n", Do("back"));

            // A left swipe on the card itself moves to the next product in the sub-category. Here
            // 1/2 is the product's own picture count and 2/3 its place among the three containers.
            card = Do("swipe left");
            Assert.StartsWith("Square Container 1 L\n(back.png)\nSquare Container 1 L", card);
            Assert.Contains("(p102.png)\n1/2\n", card);
            Assert.Contains("CODE \nP102", card);
            Assert.Contains("2/3", card);

            Do("tap Book Now");
            Do("type qty 2");
            // With the network off, the booking fails with a toast instead of a crash, and the
            // next Book Now is stopped before the popup opens.
            Do("network off");
            var failed = Do("tap Book");
            Assert.Contains("toast: Booking Failed. Please try again.", failed);
            Assert.DoesNotContain("crash", failed);
            Assert.Contains("toast: No Net Connection.", Do("tap Book Now"));
            Do("network on");
            Do("tap Book Now");
            Do("type qty 2");
            Assert.Contains("toast: Booking Done Successfully!", Do("tap Book"));
        }

        [Fact]
        public void The_zoom_page_shows_a_picture_by_its_name_and_a_left_swipe_steps_to_the_next()
        {
            SignIn();
            Open(() => new ProductImg("P101", "Round Container 500 ml", "p101_2.png"));
            Assert.Contains("(p101_2.png)\n1/1", Do("show"));
            Do("back");

            // Given a list, the page starts at its first picture. A left swipe goes to the next
            // picture and a right swipe goes back.
            Open(() => new ProductImg("P101", "Round Container 500 ml", new List<PrdImg> {
                new PrdImg { PRD_IMG = "p101.png", PRD_CODE = "P101" }, new PrdImg { PRD_IMG = "p101_1.png", PRD_CODE = "P101_1" }, new PrdImg { PRD_IMG = "p101_2.png", PRD_CODE = "P101_2" } }));
            Assert.Contains("(p101_1.png)\n2/3", Do("swipe left"));
            Assert.Contains("(p101.png)\n1/3", Do("swipe right"));
        }

        [Fact]
        public void A_card_opened_by_a_search_text_without_a_product_list_opens_empty()
        {
            SignIn();
            // The last argument is a search text and no product list is passed, so the card has no
            // product to show or book.
            Open(() => new PDetail("P101", "Round Container 500 ml", "Containers", "round"));
            var card = Do("show");
            Assert.DoesNotContain("crash", card);
            Assert.DoesNotContain("<Book Now>", card);
        }

        [Fact]
        public void More_Details_fills_the_specification_and_its_close_button_hides_it()
        {
            SignIn();
            Do("row 2");
            Do("row 2");
            Do("row 1");                      // Long Notebook 172 Pages: MOQ 0
            Call(Shown(), "Button_Clicked");
            var spec = Do("show");
            // The panel shows MRP with the rupee sign, GST as a percentage, and the description.
            // With MOQ 0 the MOQ row is left out.
            Assert.Contains("Long Notebook 172 Pages\n(cancel.png)\nCODE \nP108\nCATEGORY \nStationery\nSUB CATEGORY \nNotebooks\nMRP \n₹ 50.00\nGST \n12.00 %\nUnit\npcs\nDESCRIPTION\nRuled pages, soft cover.", spec);
            Assert.DoesNotContain("MOQ", spec);
            Assert.DoesNotContain("MRP", Do("tap cancel.png"));

            Do("swipe left");                 // Spiral Notebook A5: MOQ 3
            Call(Shown(), "Button_Clicked");
            // A non-zero MOQ adds its row between GST and Unit.
            Assert.Contains("GST \n12.00 %\nMOQ\n3\nUnit\npcs", Do("show"));
        }
    }
}
