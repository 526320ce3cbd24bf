/*
 * Drives the signed-in app through text commands to check the Orders list, the Dispatch list and
 * the title bar shown on every page. PlaceOrder books one product with a given carton count,
 * checks out from the Cart tab, and returns the order number read from the output. It leaves the
 * app on Home so it can be called again. The order test places two orders with different carton
 * counts so each list row and detail can be told apart.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class OrderTests : AppTest
    {
        /// <summary>From Home: books the first product of the first sub-category, checks out from the Cart tab, back on Home.</summary>
        string PlaceOrder(string cartons)
        {
            // Taps the first row on three successive lists to reach a product page.
            Do("row 1"); Do("row 1"); Do("row 1");
            Do("tap Book Now");
            Do("type qty " + cartons);
            Do("type remarks urgent");
            // Output is gathered from the Book tap onward, so the success message is found
            // whichever later screen shows it.
            var log = Do("tap Book");
            log += Do("tap home.png");
            log += Do("tab Cart");
            log += Do("tap Checkout");
            log += Do("answer Yes");
            // With no match, Groups[1].Value is empty, so the assert fails and prints the gathered
            // output.
            string ordno = Regex.Match(log, @"Order No\. (\d+) placed successfully").Groups[1].Value;
            Assert.True(ordno != "", log);
            // Returning to Home lets the next PlaceOrder start from the same place.
            Do("tap home.png");
            return ordno;   // order numbers count up across the server's devices
        }

        [Fact]
        public void Orders_lists_the_orders_newest_first_and_opens_BookDetail()
        {
            SignIn();
            Assert.Contains("No Order Details available", Do("tab Orders"));
            Do("tab Home");
            // Two cartons and then three give the two orders different totals, so their places in
            // the list can be checked.
            string first = PlaceOrder("2"), second = PlaceOrder("3");

            var list = Do("tab Orders");
            // The later order is row 1, so the list runs newest first.
            Assert.Contains($"1. Order no.: {second} | Order Dt.: ", list);
            Assert.Contains("| Username : Asha | Total Of Items : 1 | Total Carton : 3 | Total Quantity : 144 | Comment : Dispatched in full", list);
            Assert.Contains($"2. Order no.: {first} |", list);
            Assert.DoesNotContain("No Order Details available", list);

            // Row 1 is the newest order, the one with three cartons.
            var detail = Do("row 1");
            Assert.StartsWith($"Order No : {second}\n", detail);
            Assert.Contains("\nAsha\n", detail);
            Assert.Contains("Sr. No.: 1 | Round Container 500 ml | CODE : P101 | QTY : 3 | Quantity : 144 | Status : Dispatched | Remarks : urgent", detail);
            Assert.Contains($"2. Order no.: {first} |", Do("back"));

            // Custom orders are asked for as such: these were ordinary ones.
            Open(() => new GARSALIX.Views.Booking("C"));
            var custom = Do("show");
            Assert.Contains("Custom Order Booking", custom);
            Assert.Contains("No Order Details available", custom);
        }

        [Fact]
        public void Dispatch_lists_the_dispatches_with_amounts_and_opens_DispatchDetail()
        {
            SignIn();
            string ordno = PlaceOrder("2");

            var list = Do("tab Dispatch");
            Assert.Contains($"1. Order No.: {ordno} |", list);
            // Only the LR prefix is checked, not the number after it.
            Assert.Contains("| TRF  : Shree Ganesh Roadways | MARKA  : Asha Traders | LR No.  : LR", list);
            Assert.Contains("| Total Of Items : 1 | Total Carton : 2 | Total Quantity : 96 | Amount : ₹3,696.00 |", list);

            var detail = Do("row 1");
            Assert.StartsWith($"Order No : {ordno}\n", detail);
            // The leading newline means each field must start its own line.
            foreach (var line in new[] { "A/c Name : Asha Traders", "TRF : Shree Ganesh Roadways", "MARKA : Asha Traders", "LR. No. : LR", "Dispatch : Sent in full" })
                Assert.Contains("\n" + line, detail);
            Assert.Contains("Sr. No.: 1 | Round Container 500 ml | CODE : P101 | QTY : 2 | Quantity : 96 | Amount : ₹3,696.00", detail);
        }

        // Job 7: the title bar of every page.
        [Fact]
        public void The_title_bar_badge_counts_cart_lines_its_icons_open_cart_and_home_and_back_on_Home_exits()
        {
            SignIn();
            Assert.Contains("Orders\n(cart.png)\nNo Order Details", Do("tab Orders"));   // 0 lines: no badge
            Do("tab Home");
            // This books from the second category, so the cart holds a product other than the one
            // in the order tests.
            Do("row 2"); Do("row 1"); Do("row 1");
            Do("tap Book Now");
            Do("type qty 1");
            Do("tap Book");
            Do("tap home.png");
            // After one booked line, the badge shows 1 under the cart icon, seen here from the
            // Search tab.
            Assert.Contains("(cart.png)\n1\n", Do("tab Search"));

            var cart = Do("tap cart.png");
            Assert.StartsWith("Cart\n", cart);
            Assert.Contains("1. Ball Pen Blue", cart);

            var home = Do("tap home.png");
            Assert.Contains("1. Kitchenware", home);
            Assert.Contains("tabs: [Home] Cart Search Orders Dispatch More", home);

            // Back on Home asks before exiting: No keeps the app open and Yes closes it.
            Assert.Contains("Do you want to exit?", Do("back"));
            Assert.DoesNotContain("app closed", Do("answer No"));
            Do("back");
            Assert.Contains("app closed", Do("answer Yes"));
        }
    }
}
