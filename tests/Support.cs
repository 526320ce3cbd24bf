using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Host;
using Xamarin.Forms;
using Xunit;

// Xamarin.Forms holds global state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts the app through the host as the start command does, on a device of its own.</summary>
    public abstract class AppTest : IAsyncLifetime
    {
        protected PhoneHost Host;
        protected string DeviceId = "test-" + Guid.NewGuid().ToString("N");

        public virtual async Task InitializeAsync()
        {
            Environment.SetEnvironmentVariable("DEVICE_ID", DeviceId);
            Host = await PhoneHost.StartAsync();
        }

        public async Task DisposeAsync() => await Host.StopAsync();

        protected string Do(string command) => Host.Command(command);

        // The page a user sees now: the Shell's shown page, else the tab shown before signing in.
        protected Page Shown() => Host.Ui.Invoke(() => Shell.Current?.CurrentPage ?? ((TabbedPage)Application.Current.MainPage).CurrentPage);

        // Calls a page's handler on the UI thread, as its button would (some of those buttons are hidden).
        protected void Call(object page, string handler, params object[] args) => Host.Ui.Invoke(() =>
            page.GetType().GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .Invoke(page, args.Length == 0 ? new object[] { null, EventArgs.Empty } : args));

        // Pushes a page that the app's own pages do not open this way, as a page of the app would.
        protected void Open(Func<Page> page) => Host.Ui.Invoke(() => Shell.Current.Navigation.PushAsync(page()));

        protected static string Otp(string output) => Regex.Match(output, @"OTP (\d{6})").Groups[1].Value;

        protected static void WithOtpLifetime(string seconds, Action body)
        {
            var old = Environment.GetEnvironmentVariable("OTP_LIFETIME");
            Environment.SetEnvironmentVariable("OTP_LIFETIME", seconds);
            try { body(); }
            finally { Environment.SetEnvironmentVariable("OTP_LIFETIME", old); }
        }

        /// <summary>On an OTP screen without a network: Ok and Resend OTP each say so, crash nothing, and the network comes back.</summary>
        protected void OkAndResendFailWithoutANetwork(string otp)
        {
            Do("network off");
            Do("type otp " + otp);
            foreach (var button in new[] { "Ok", "Resend OTP" })
            {
                var said = Do("tap " + button);
                Assert.Contains("Please try again later", said);
                Assert.DoesNotContain("crash", said);
                Do("answer Ok");
            }
            Do("network on");
        }

        /// <summary>Fills the Register form and taps Register, as a user does.</summary>
        protected string FillAndRegister(string name = "Asha", string mobno = "9876543210")
        {
            Do("type mobno " + mobno);
            Do("type username " + name);
            Do("type compname " + name + " Traders");
            Do("date dob 05/03/1990");
            return Do("tap Register");
        }

        /// <summary>Registers this device with its OTP, as a user does, up to the approval message.</summary>
        protected string Register(string mobno = "9876543210", string name = "Asha")
        {
            var sent = FillAndRegister(name, mobno);
            Do("type otp " + Otp(sent));
            return Do("tap Ok");
        }

        /// <summary>A registered, approved device, signed in on the Home tab.</summary>
        protected string SignIn(string name = "Asha")
        {
            Register(name: name);
            return Do("tap Check for Approval");
        }
    }
}
