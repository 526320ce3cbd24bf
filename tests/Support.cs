using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Host;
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

        protected static string Otp(string output) => Regex.Match(output, @"OTP (\d{6})").Groups[1].Value;

        /// <summary>Registers this device with its OTP, as a user does, up to the approval message.</summary>
        protected string Register(string mobno = "9876543210", string name = "Asha")
        {
            Do("type mobno " + mobno);
            Do("type username " + name);
            Do("type compname " + name + " Traders");
            Do("date dob 05/03/1990");
            var sent = Do("tap Register");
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
