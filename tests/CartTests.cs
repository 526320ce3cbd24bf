/*
 * Drives the app through booking and the cart against the company server. Products are reached by
 * row taps from Home, booked by carton count in a popup, then listed, edited, removed and checked
 * out on the Cart page. Each test first signs in, or skips registration as a guest. The assertions
 * read the screen text that each step returns, so a change to a label, an order or spacing breaks
 * them.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class CartTests : AppTest
    {
        // Home > Kitchenware > Containers > the product in that row (1 Round Container 48 pcs, 2 Square Container 24, 3 Lunch Box 12).
        string OpenContainer(int row)
        {
            // The first row of Home is Kitchenware and the first row of its sub-categories is
            // Containers, so the third tap picks the product.
            Do("row 1");
            Do("row 1");
            return Do("row " + row);
        }

        /// <summary>
        /// Opens the popup, enters the carton count and taps Book. Remarks are typed only when
        /// given, so a null leaves the field empty.
        /// </summary>
        string Book(string cartons, string remarks = null)
        {
            Do("tap Book Now");
            Do("type qty " + cartons);
            if (remarks != null)
                Do("type remarks " + remarks);
            return Do("tap Book");
        }

        [Fact]
        public void Book_Now_puts_the_cartons_in_the_cart()
        {
            SignIn();
            OpenContainer(3);
            var popup = Do("tap Book Now");
            Assert.Contains("Lunch Box 3 Tier\nP103\nRate \n245.00", popup);
            Assert.Contains("[qty: ]\n X 12 pcs", popup);
            // The popup multiplies as the count is typed: 3 cartons of a 12-piece box show 36 pcs.
            Assert.Contains(" X 12 pcs\n=  36 pcs", Do("type qty 3"));
            var booked = Do("tap Book");
            Assert.Contains("toast: Booking Done Successfully!", booked);
            // The cart badge, shown between the cart and home icons, now counts 1 line.
            Assert.Contains("(cart.png)\n1\n(home.png)", booked);
            Assert.DoesNotContain("<Book>", booked);
        }

        [Fact]
        public void Booking_is_refused_without_cartons_with_0_cartons_and_for_a_product_already_in_the_cart()
        {
            SignIn();
            OpenContainer(1);
            Do("tap Book Now");
            Assert.Contains("alert: Sample Trading Co\n  Please enter No of Carton.\n  <Ok>", Do("tap Book"));
            Do("answer Ok");
            Do("type qty 0");
            Assert.Contains("toast: Booking Failed. Please try again.", Do("tap Book"));    // the server's answer 3
            Assert.Contains("toast: Booking Done Successfully!", Book("1"));
            // A second Book Now for the same product is stopped before the popup opens, as the
            // next check shows.
            Assert.Contains("toast: Item already exists in the cart. Kindly go to your cart and modify the quantity instead\n", Do("tap Book Now"));
            Assert.DoesNotContain("<Book>", Do("show"));
        }

        [Fact]
        public void A_guest_device_cannot_book()
        {
            Call(Shown(), "OnSkip");      // Register's hidden Skip button
            var home = Do("show");
            Assert.StartsWith("Guest", home);
            OpenContainer(1);
            var refused = Do("tap Book Now");
            Assert.Contains("toast: Please check your subscription status.", refused);
            Assert.DoesNotContain("<Book>", refused);
        }

        [Fact]
        public void The_cart_lists_its_lines_edits_removes_and_checks_out()
        {
            SignIn();
            OpenContainer(3);
            Book("2", "blue lids");
            // From the third container, a right swipe goes back to the second, Square Container,
            // which is then booked with 1 carton.
            Do("swipe right");
            Book("1");
            var cart = Do("tap cart.png");
            string today = DateTime.Today.ToString("dd-MM-yyyy");
            // Totals traced: two lines, 2 + 1 = 3 cartons, and 2 × 12 + 1 × 24 = 48 pieces.
            Assert.Contains("Total Items\nTotal Carton\nTotal Qty\n2\n3\n48\n", cart);
            Assert.Contains($"1. Lunch Box 3 Tier | Code: P103 | Date: {today} | 2 = | 24 | pcs | Remarks : blue lids | <Edit> | <Remove>", cart);
            Assert.Contains($"2. Square Container 1 L | Code: P102 | Date: {today} | 1 = | 24 | pcs | <Edit> | <Remove>", cart);

            Assert.Contains("[qty: 2]\n X 12 pcs\n=  24 pcs\nRemarks\n[remarks: blue lids]\n<Update>", Do("row 1 Edit"));
            Do("type qty 4");
            Do("type remarks red lids");
            cart = Do("tap Update");
            Assert.Contains("toast: Cart Updated Successfully!", cart);
            // After the edit: 4 + 1 = 5 cartons and 4 × 12 + 24 = 72 pieces, still on two lines.
            Assert.Contains("Total Qty\n2\n5\n72\n", cart);
            Assert.Contains("1. Lunch Box 3 Tier | Code: P103 | Date: " + today + " | 4 = | 48 | pcs | Remarks : red lids", cart);

            Assert.Contains("alert: Sample Trading Co\n  Remove Square Container 1 L from the cart?\n  <Yes> <No>", Do("row 2 Remove"));
            cart = Do("answer Yes");
            Assert.Contains("toast: Item removed from the cart.", cart);
            // Only the edited line is left: 1 line, 4 cartons, 48 pieces.
            Assert.Contains("Total Qty\n1\n4\n48\n", cart);
            Assert.DoesNotContain("Square Container", cart);

            Assert.Contains("Do you want to confirm the order?", Do("tap Checkout / Confirm Order"));
            Assert.Matches(new Regex(@"toast: Order No\. \d+ placed successfully\."), Do("answer Yes"));
            // These backs leave the pages opened on the way here. The Cart tab then shows that
            // confirming the order emptied the cart.
            Do("back");
            Do("back");
            Do("back");
            Do("back");
            cart = Do("tab Cart");
            Assert.StartsWith("Cart", cart);
            Assert.Contains("Total Qty\n0\n0\n0\nNo Items present in CART", cart);
        }

        [Fact]
        public void An_edit_is_refused_without_cartons_and_with_0_cartons()
        {
            SignIn();
            OpenContainer(1);
            Book("2");
            Do("tap cart.png");
            Do("row 1 Edit");
            Do("type qty");
            Assert.Contains("Please enter No of Carton.", Do("tap Update"));
            Do("answer Ok");
            Do("type qty 0");
            var cart = Do("tap Update");
            Assert.Contains("toast: Cart not updated. Please try again.", cart);    // the server's answer 0
            // The refused edit leaves the line as it was booked: 2 cartons × 48 pieces = 96.
            Assert.Contains("Total Qty\n1\n2\n96\n", cart);
        }
    }
}
