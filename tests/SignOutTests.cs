/*
 * Checks sign-out from the More tab: Cancel keeps the user on More, and Ok shows a goodbye toast
 * and returns to the Register tab.
 */
using Xunit;

namespace Tests
{
    public class SignOutTests : AppTest
    {
        [Fact]
        public void Signout_asks_then_on_Ok_shows_the_servers_message_and_MainPage()
        {
            SignIn();
            Do("tab More");
            var more = Shown();
            Call(more, "OnSignout");      // More's hidden Signout footer
            var asked = Do("show");
            Assert.Contains("Are you sure want to Signout?", asked);
            Assert.Contains("<Cancel> <Ok>", asked);
            // Cancel leaves the shell as it was, with More still selected.
            Assert.Contains("tabs: Home Cart Search Orders Dispatch [More]", Do("answer Cancel"));

            Call(more, "OnSignout");
            var signedOut = Do("answer Ok");
            Assert.Contains("toast: Goodbye, Asha. You are signed out.", signedOut);
            Assert.Contains("<Register>", signedOut);
            Assert.Contains("tabs: [Register]", signedOut);
        }
    }
}
