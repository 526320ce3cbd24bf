using System;
using System.Reflection;
using Xamarin.Forms;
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
            var more = Host.Ui.Invoke(() => ((Shell)Application.Current.MainPage).CurrentPage);
            var onSignout = more.GetType().GetMethod("OnSignout", BindingFlags.NonPublic | BindingFlags.Instance);

            Host.Ui.Invoke(() => onSignout.Invoke(more, new object[] { null, EventArgs.Empty }));
            var asked = Do("show");
            Assert.Contains("Are you sure want to Signout?", asked);
            Assert.Contains("<Cancel> <Ok>", asked);
            Assert.Contains("tabs: Home Cart Search Orders Dispatch [More]", Do("answer Cancel"));

            Host.Ui.Invoke(() => onSignout.Invoke(more, new object[] { null, EventArgs.Empty }));
            var signedOut = Do("answer Ok");
            Assert.Contains("toast: Goodbye, Asha. You are signed out.", signedOut);
            Assert.Contains("<Register>", signedOut);
            Assert.Contains("tabs: [Register]", signedOut);
        }
    }
}
