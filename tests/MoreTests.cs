/*
 * Covers the More tab's pages: About Us, Terms, sharing the app, feedback, Manage Profile with its
 * OTP check for a changed mobile number, and Contact Us. Each test signs in or skips registration
 * as a guest, then reads the screen text each step returns. Device actions come back in that text
 * as lines such as "sms to", "share", "dial", "mail to" and "open". That is how the tests check
 * what the app handed to the device.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
    public class MoreTests : AppTest
    {
        [Fact]
        public void More_lists_its_menu_shows_About_Us_and_shares_the_app()
        {
            SignIn();
            var menu = Do("tab More");
            // There are seven menu rows in a fixed order, then the version line. The row taps
            // below depend on this order.
            Assert.Contains("1. About Us\n2. My Cart\n3. Manage Profile\n4. Contact\n5. Share this App\n6. Send Feedback\n7. Terms & Condition\nVersion : 1\n", menu);

            var about = Do("row 1");
            Assert.Contains("About Sample Trading Co", about);
            Assert.Contains("Sample Trading Co supplies kitchenware", about);
            Do("back");

            var terms = Do("row 7");
            Assert.Contains("Terms and Conditions\n(cart.png)\n(home.png)\nRates are per piece and exclude GST.", terms);
            Do("back");

            var shared = Do("row 5");
            // The shared text joins its two lines with Environment.NewLine, while the rest of the
            // screen text uses \n.
            Assert.Contains("share Order from Sample Trading Co on your phone." + Environment.NewLine + "Ask us for the app: 9876500011\n", shared);
            Assert.Contains("toast: Shared Successfully", shared);
            Assert.Single(Regex.Matches(shared, "Order from Sample Trading Co"));   // the text alone, not again as a link
        }

        [Fact]
        public void Send_Feedback_asks_for_text_sends_it_and_closes()
        {
            SignIn();
            Do("tab More");
            Assert.Contains("Send Feedback\n(cancel.png)\n[txtRemarks: Remarks]\n<Send>", Do("row 6"));
            var empty = Do("tap Send");
            // An empty remark is refused with a toast, not an alert.
            Assert.Contains("toast: Please enter some title / Description", empty);
            Assert.Contains("<Send>", empty);                      // still open
            Assert.DoesNotContain("<Send>", Do("tap cancel.png"));  // the close button
            Do("row 6");
            Assert.DoesNotContain("<Send>", Do("back"));           // back closes it too
            Assert.Contains("tabs: Home Cart Search Orders Dispatch [More]", Do("show"));

            Do("row 6");
            Do("type txtRemarks Quick delivery, thanks");
            var sent = Do("tap Send");
            // The feedback goes out with the signed-in user's name and mobile number ahead of the
            // text.
            Assert.Contains("feedback from Asha (9876543210): Quick delivery, thanks", sent);
            Assert.Contains("toast: Thanks for your feedback.", sent);
            Assert.DoesNotContain("<Send>", sent);
        }

        [Fact]
        public void Send_Feedback_from_a_guest_device_is_refused()
        {
            Call(Shown(), "OnSkip");      // Register's hidden Skip button
            // A guest device's tab strip shows only Home. The refusal comes only at Send, and no
            // feedback is sent.
            Assert.Contains("tabs: [Home]", Do("show"));
            Do("tab More");
            Do("row 6");
            Do("type txtRemarks Hello");
            var sent = Do("tap Send");
            Assert.Contains("toast: You are not subscribed with us.", sent);
            Assert.DoesNotContain("feedback from", sent);
        }

        [Fact]
        public void Manage_Profile_shows_the_user_and_saves_with_the_same_number()
        {
            SignIn();
            Do("tab More");
            var profile = Do("row 3");
            // The form is filled from the signed-in profile, with the date of birth as dd/MM/yyyy.
            Assert.Contains("[mobno: 9876543210]\n[username: Asha]\n[company: Asha Traders]\nDate of Birth\n[dob: 05/03/1990]", profile);
            Do("type username Asha Rao");
            var saved = Do("tap Save Profile");
            Assert.Contains("toast: Details Saved successfully.", saved);
            // A save returns to the More menu, and reopening the form shows the saved name.
            Assert.Contains("[More]", saved);                          // gone back
            Assert.Contains("[username: Asha Rao]", Do("row 3"));
        }

        [Fact]
        public void Manage_Profile_asks_an_OTP_for_a_new_number_and_saves_once_it_is_right()
        {
            SignIn();
            Do("tab More");
            Do("row 3");
            Do("type mobno 9123456789");   // return key: the number is to be verified
            var sent = Do("tap Save Profile");
            // Saving with a new number sends an SMS with an OTP to that number instead of saving.
            // Otp(sent) reads the code from this text.
            Assert.Contains("sms to 9123456789: OTP", sent);
            Assert.Contains("OTP Sent.", sent);
            Assert.Contains("[otp: Enter OTP received via SMS.]", Do("answer Ok"));
            Do("type otp 000000");
            Assert.Contains("Invalid OTP.", Do("tap Ok"));
            Do("answer Ok");
            Do("type otp " + Otp(sent));
            var saved = Do("tap Ok");
            Assert.Contains("toast: Details Saved successfully.", saved);
            Assert.Contains("[mobno: 9123456789]", Do("row 3"));
        }

        [Fact]
        public void Manage_Profile_without_a_network_keeps_the_form_and_its_OTP_buttons_say_so()
        {
            SignIn();
            Do("tab More");
            Do("row 3");
            Do("type username Asha Rao");
            Do("network off");
            var unsaved = Do("tap Save Profile");
            Assert.Contains("toast: Details not saved", unsaved);
            Assert.Contains("[username: Asha Rao]", unsaved);          // still on the form
            Do("network on");

            Do("type mobno 9123456789");
            string sent = null;
            // The OTP is sent with a lifetime of "1", so the wait below outlasts it and the code
            // has expired by the time it is checked.
            WithOtpLifetime("1", () => sent = Do("tap Save Profile"));
            Do("answer Ok");
            Thread.Sleep(2500);   // the countdown reaches 0 and Resend is enabled
            OkAndResendFailWithoutANetwork(Otp(sent));
            // With the network back, Ok checks the code again and finds it expired, and Resend OTP
            // sends a new one.
            Assert.Contains("OTP Expired.", Do("tap Ok"));               // both buttons work again
            Do("answer Ok");
            Assert.Contains("OTP Sent.", Do("tap Resend OTP"));
        }

        [Fact]
        public void Manage_Profile_refuses_an_empty_company_and_the_name_Guest()
        {
            SignIn();
            Do("tab More");
            Do("row 3");
            // The trailing space types an empty company name, which is refused with an alert.
            Do("type company ");
            Assert.Contains("Please enter Company Name.", Do("tap Save Profile"));
            Do("answer Ok");
            Do("type company Asha Traders");
            Do("type username guest");
            // The name check ignores case: "guest" is refused the same as Guest.
            Assert.Contains("Please enter a valid Usr Name.", Do("tap Save Profile"));
            var after = Do("answer Ok");
            Assert.DoesNotContain("Details Saved", after);
            Assert.Contains("<Save Profile>", after);
        }

        [Fact]
        public void Contact_Us_shows_the_company_and_hands_numbers_and_address_to_the_device()
        {
            SignIn();
            Do("tab More");
            var contact = Do("row 4");
            Assert.Contains("Sample Trading Co\n12, Market Road, Andheri East, Mumbai 400069\n022 2836 4410\n(email.png)\norders@sampletrading.example\n<Call Now>\n<Whatsapp Us>", contact);
            // Call Now offers three numbers in a sheet, and the chosen one is dialled.
            Assert.Contains("sheet: Call\n  <9876500011> <9876500022> <02228364410> <Cancel>", Do("tap Call Now"));
            Assert.Contains("dial 9876500022\n", Do("answer 9876500022"));
            Assert.Contains("mail to orders@sampletrading.example\n", Do("tap email.png"));
            // WhatsApp gets the first number with the country code 91 in front.
            Assert.Contains("open whatsapp://send?phone=919876500011\n", Do("tap Whatsapp Us"));
        }
    }
}
