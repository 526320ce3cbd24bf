/*
 * Walks the Register page through its paths: form checks, sending and entering an OTP, expiry and
 * Resend, Re Register, and losing the server or the network and retrying. Short OTP lifetimes come
 * from WithOtpLifetime, which sets OTP_LIFETIME only while the form is submitted. ChkStatus and
 * OnSkip are invoked by reflection on the page returned by Page(), with hand-built server rows, so
 * each result code can be shown without a server that returns it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using GARSALIX.Views;
using Xamarin.Forms;
using Xunit;

namespace Tests
{
    public class RegisterTests : AppTest
    {
        // The Register page inside MainPage, as the app made it.
        Register Page() => Host.Ui.Invoke(() => (Register)((TabbedPage)Application.Current.MainPage).Children[0]);

        [Fact]
        public void Register_with_the_OTP_then_Check_for_Approval_opens_the_shell_on_Home()
        {
            var sent = FillAndRegister();
            Assert.Contains("OTP\nAn OTP has been sent by SMS to 9876543210.\nIt is valid for 90 seconds.", sent);
            Assert.Contains("<Resend OTP>", sent);
            // After one second the 90-second countdown has fallen into 01:20–01:29, which the
            // pattern below accepts.
            Thread.Sleep(1000);
            var counting = Do("show");
            Assert.Matches(@"<Resend OTP\(01:2\d\)>", counting);
            // During the countdown, tapping Resend is refused.
            Assert.Contains("resend is not enabled", Do("tap resend"));

            // Otp pulls the six digits that follow "OTP " in the output.
            Do("type otp " + Otp(sent));
            var approved = Do("tap Ok");
            Assert.Contains("Thank you, Asha.", approved);
            Assert.Contains("<Check for Approval>", approved);

            var home = Do("tap Check for Approval");
            Assert.StartsWith("Asha", home);
            Assert.Contains("tabs: [Home] Cart Search Orders Dispatch More", home);
        }

        [Fact]
        public void The_form_needs_a_user_name_and_a_10_digit_mobile_number()
        {
            var noName = Do("tap Register");
            Assert.Contains("Please enter User Name.", noName);
            Do("answer Ok");

            Do("type username Asha");
            Assert.Contains("Please enter User Mobile No.", Do("tap Register"));
            Do("answer Ok");

            Do("type mobno 98765");
            var shortNo = Do("tap Register");
            // A five-digit number sends no SMS and raises no alert; the form stays as it was.
            Assert.DoesNotContain("sms to", shortNo);
            Assert.StartsWith("Register", shortNo);
            Assert.DoesNotContain("alert:", shortNo);
            Assert.Contains("<Register>", shortNo);   // and it can be tapped again
        }

        [Fact]
        public void A_wrong_or_expired_OTP_gives_its_alert_and_Resend_sends_a_new_one()
        {
            string sent = null;
            // The two-second lifetime applies only to this registration, and the old value is
            // restored afterwards.
            WithOtpLifetime("2", () => sent = FillAndRegister());
            // This picks a six-digit code that differs from the one sent.
            Do("type otp " + (Otp(sent) == "000000" ? "111111" : "000000"));
            var wrong = Do("tap Ok");
            Assert.Contains("Invalid OTP.", wrong);
            Do("answer Ok");

            Thread.Sleep(3500);   // the OTP expires, the countdown reaches 0 and Resend is enabled
            // Even the right code is refused once it has expired.
            Do("type otp " + Otp(sent));
            var expired = Do("tap Ok");
            Assert.Contains("OTP Expired.Please click on Resend for New OTP.", expired);
            // Dismissing the alert returns to the OTP screen.
            Assert.StartsWith("OTP", Do("answer Ok"));

            var resent = Do("tap Resend OTP");
            Assert.Contains("sms to 9876543210: OTP", resent);
            Assert.Contains("OTP Sent.", resent);
            Do("answer Ok");
            Thread.Sleep(1000);
            // The resent OTP counts down from the default lifetime, because OTP_LIFETIME was
            // restored after the first send.
            Assert.Matches(@"<Resend OTP\(01:2\d\)>", Do("show"));
            Do("type otp " + Otp(resent));
            Assert.Contains("Thank you, Asha.", Do("tap Ok"));
        }

        [Fact]
        public void Re_Register_on_the_OTP_screen_shows_the_form_again()
        {
            FillAndRegister();
            var form = Do("tap Re Register");
            Assert.StartsWith("Register", form);
            Assert.Contains("<Register>", form);
            Assert.DoesNotContain("<Re Register>", form);
            Assert.Contains("sms to 9876543210", Do("tap Register"));   // the server forgot the registration
        }

        [Theory]
        [InlineData(true, "Check for Approval", "tabs: [Home]")]
        [InlineData(false, "Re Register", "<Register>")]
        public async Task Without_the_server_NetConnection_shows_and_Retry_returns(bool verified, string button, string then)
        {
            var sent = FillAndRegister();
            if (verified)
            {
                Do("type otp " + Otp(sent));
                Do("tap Ok");
            }
            // With the server stopped, the button's request fails and the No Connection page
            // replaces the screen.
            await Host.StopServerAsync();
            var offline = Do("tap " + button);
            Assert.StartsWith("No Connection", offline);
            Assert.Contains("No Internet Connection. Please check your connection and try again.", offline);

            await Host.StartServerAsync();
            // Retry returns to the screen that holds the button, and the button works again once
            // the server is back.
            Assert.Contains("<" + button + ">", Do("tap Retry"));
            Assert.Contains(then, Do("tap " + button));
        }

        // The NetConnection page is set on the UI thread: the host reports one set from another thread as a crash.
        [Theory]
        [InlineData(true, "Check for Approval", "tabs: [Home]")]
        [InlineData(false, "Re Register", "sms to 9876543210")]
        public void Without_a_network_the_button_shows_NetConnection_and_Retry_the_form_once_it_is_back(bool verified, string button, string then)
        {
            // Register stops at the approval message, while FillAndRegister stops on the OTP
            // screen.
            if (verified)
                Register();
            else
                FillAndRegister();
            Do("network off");
            var offline = Do("tap " + button);
            Assert.StartsWith("No Connection\nNo Internet Connection. Please check your connection and try again.\n<Retry>", offline);
            Assert.DoesNotContain("crash", offline);
            // Retry with the network still off stays on No Connection.
            Assert.StartsWith("No Connection", Do("tap Retry"));   // still off
            Do("network on");
            // Unlike the stopped-server case, Retry here returns to the Register form in both
            // cases.
            Assert.Contains("<Register>", Do("tap Retry"));
            Assert.Contains(then, FillAndRegister());    // the server still knows the device
        }

        [Fact]
        public void Without_a_network_Ok_and_Resend_say_so_and_work_once_it_is_back()
        {
            string sent = null;
            // A one-second lifetime lets the countdown end within the sleep below.
            WithOtpLifetime("1", () => sent = FillAndRegister());
            Thread.Sleep(2500);   // the countdown reaches 0 and Resend is enabled
            // The helper turns the network off, checks that Ok and Resend OTP each give a retry
            // alert, and turns it back on.
            OkAndResendFailWithoutANetwork(Otp(sent));
            var resent = Do("tap Resend OTP");
            Assert.Contains("OTP Sent.", resent);
            Do("answer Ok");
            Do("type otp " + Otp(resent));
            Assert.Contains("Thank you, Asha.", Do("tap Ok"));
        }

        [Fact]
        public void Check_for_Approval_before_approval_shows_the_servers_message()
        {
            // Result 0 with a message stands in for a server that has not yet approved this
            // device.
            Call(Page(), "ChkStatus", Rows("0", "Please wait for approval."));
            Assert.Contains("Please wait for approval.", Do("show"));
            // The real request then finds the device unknown to the server, because it never
            // registered.
            var refused = Do("tap Check for Approval");
            Assert.Contains("This device is not registered.", refused);
            Assert.DoesNotContain("tabs: [Home]", refused);
        }

        /// <summary>
        /// Builds a one-row server reply; otptext holds a literal backslash-n, and otpexpiry is 90.
        /// </summary>
        static List<Dictionary<string, object>> Rows(string result, string message) =>
            new List<Dictionary<string, object>> { new Dictionary<string, object> { ["result"] = result, ["message"] = message, ["otptext"] = "Enter the OTP\\nsent to you.", ["otpexpiry"] = "90" } };

        // ChkStatus: 0 and 2 wait for approval, 1 and 3 open the shell, 10 asks for the OTP, 250 and 251 show
        // the form (250 also refuses a birth date after today), others show the server's message, and a
        // result that is not a byte changes nothing.
        [Theory]
        [InlineData("0", "<Check for Approval>", "<Register>")]
        [InlineData("2", "<Check for Approval>", "<Register>")]
        [InlineData("1", "tabs: [Home]", "<Register>")]
        [InlineData("3", "tabs: [Home]", "<Register>")]
        [InlineData("10", "Enter the OTP\nsent to you.", "<Register>")]
        [InlineData("250", "dob does not take", "<Check for Approval>")]
        [InlineData("251", "<Register>", "does not take")]
        [InlineData("4", "server says no", "<Check for Approval>")]
        [InlineData("x", "<Register>", "server says no")]
        public void ChkStatus_shows_the_panel_of_each_result_code(string result, string shown, string notShown)
        {
            Call(Page(), "ChkStatus", Rows(result, "server says no"));
            // A birth date of tomorrow in dd/MM/yyyy is typed too, so the refusal that code 250
            // gives appears in the same text.
            var screen = Do("show") + Do("date dob " + DateTime.Today.AddDays(1).ToString("dd/MM/yyyy"));
            // Line breaks are normalised to \n before matching, so a \r\n break in the OTP prompt
            // still matches.
            Assert.Contains(shown, screen.Replace("\r\n", "\n"));
            Assert.DoesNotContain(notShown, screen);
        }

        [Fact]
        public void Skip_registers_a_guest_and_opens_the_shell()
        {
            // With no arguments, Call passes null and EventArgs.Empty, as a button click would.
            Call(Page(), "OnSkip");
            var home = Do("show");
            Assert.StartsWith("Guest", home);
            Assert.Contains("tabs: [Home] Cart Search Orders Dispatch More", home);
        }
    }
}
