// Stands in for the phone's Xamarin.Forms platform: `dotnet run --project stubs/Host` starts the stand-in
// server (port: the SERVER_PORT setting, else 5000) and App, shows the first screen, then reads one
// command a line and prints the screen after each.
using System;
using System.Threading.Tasks;

namespace Host
{
    public static class Program
    {
        public static async Task<int> Main()
        {
            int port = int.TryParse(Environment.GetEnvironmentVariable("SERVER_PORT"), out int p) ? p : 5000;
            var output = Console.Out;
            output.WriteLine("Stand-in for the phone's Xamarin.Forms platform: the app's screens as text.");
            var host = await PhoneHost.StartAsync(port);
            output.WriteLine("server: " + host.Url);
            output.Write(host.Command("show"));
            string line;
            while (!host.Closed && (line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                    continue;
                output.WriteLine("> " + line.Trim());
                output.Write(host.Command(line));
            }
            await host.StopAsync();
            return 0;
        }
    }
}
