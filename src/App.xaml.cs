/*
 * Sets up the app's root page and holds shared static settings that other pages read: device id,
 * server URL, fonts, colours and screen size. The constructor fills the device and screen values
 * before it creates the tabbed main page. Two static helpers serve callers: one checks
 * connectivity, and one turns raw numbers and dash-separated dates into display text with Indian
 * rupee formatting.
 */
using System;
using GARSALIX.Services;
using GARSALIX.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Net.Http;
using Plugin.DeviceInfo;

namespace GARSALIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class App : Application
    {
        public static string pDeviceId = "", pTitle = "Sample Trading Co", pAppName = "Sample Trading Co", pRegid = "", pApnsid = "";
        public static int pAndroid_Version = 1, piOS_Version = 1, pId = 0;

        /// <summary>
        /// The SERVER_URL environment variable overrides the built-in default server address.
        /// </summary>
        public static string pUrl = Environment.GetEnvironmentVariable("SERVER_URL") ?? "http://203.0.113.10:5000/";
        public static int screenHeight;
        public static int screenWidth;

        public static string cNormalFont = "Poppins-Regular.ttf#Poppins";
        public static string cNormalFontFile = "Poppins-Regular.ttf";

        public static string cBoldFont = "Poppins-SemiBold.ttf#Poppins SemiBold";
        public static int PIC_CROP = 2;

        public static string pNewArrColor = "#a9ceeb";
        public static string pHeaderColor = "#b38b2c";

        public static string pKey = "";
        public static bool pShowBanner = false;

        public static double ScreenWidth;
        public static double ScreenHeight;

        public App()
        {
            InitializeComponent();
            // The pages built in code read these fonts as strings: keep this platform's value.
            Resources["NormalFont"] = (string)(OnPlatform<string>)Resources["NormalFont"];
            Resources["BoldFont"] = (string)(OnPlatform<string>)Resources["BoldFont"];
            // The id comes from the device-info plugin, so every page that reads pDeviceId sees
            // this device's value.
            pDeviceId = CrossDeviceInfo.Current.Id;
            App.Current.UserAppTheme = OSAppTheme.Light;

            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            // Pixels are divided by density to get device-independent units. For example, 1080 px
            // at density 2.625 gives (1080 - 0.5) / 2.625 ≈ 411.2.
            ScreenWidth = (mainDisplayInfo.Width - 0.5) / mainDisplayInfo.Density;
            ScreenHeight = (mainDisplayInfo.Height - 0.5) / mainDisplayInfo.Density;

            pShowBanner = true;

            // The root page is set last, so its pages can read the static values filled in above.
            MainPage = new MainPage();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }

        /// <summary>
        /// When the connectivity plugin is unsupported, this returns true and callers behave as if
        /// the device is online.
        /// </summary>
        public static bool ChkConnection()
        {
            if (CrossConnectivity.IsSupported)
            {
                return CrossConnectivity.Current.IsConnected;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Type "N" formats numbers and "D" formats dates. Any other type returns an empty string.
        /// </summary>
        public static string ConvertText(string type, object text, string parameter)
        {
            string result = "";
            if (type == "N")
            {
                System.Globalization.CultureInfo ic = new System.Globalization.CultureInfo("en-IN");
                // The en-IN culture groups digits in the Indian style. For example, 123456.5 with
                // "Amt" gives ₹1,23,456.50.
                ic.NumberFormat.CurrencySymbol = "₹";

                if (parameter.ToString() == "Amt")
                {
                    result = string.Format(ic, "{0:c}", text);
                }
                else if (parameter.ToString() == "DbCr")
                {
                    // If the text is not numeric, double.Parse throws.
                    double dbl = double.Parse(text.ToString());
                    // With the minus sign removed, the sign is shown only by the suffix: positive
                    // amounts get " Cr", and zero or negative amounts get " Db".
                    ic.NumberFormat.NegativeSign = "";
                    result = string.Format(ic, "{0:c}", text);
                    if (dbl > 0)
                    {
                        result = result + " Cr";
                    }
                    else
                    {
                        result = result + " Db";
                    }
                }
                else if (parameter.ToString() == "Num0")
                {
                    result = string.Format(ic, "{0:N0}", text);
                }
                else
                {
                    // Any other parameter gives two decimals with no digit grouping.
                    result = string.Format(ic, "{0:f2}", text);
                }


            }
            else if (type == "D")
            {
                string[] arr;
                // The text is expected in day-month-year order. Int16.Parse or the DateTime
                // constructor throws on non-numeric parts or an impossible date.
                arr = text.ToString().Split('-');
                if (arr.Length == 3)
                {
                    DateTime fDate = new DateTime(Int16.Parse(arr[2]), Int16.Parse(arr[1]), Int16.Parse(arr[0]));
                    if (parameter == "Dt")
                        result = fDate.ToString("dd/MM/yy");
                    else
                        result = fDate.ToString("dd MMM yyyy");
                }
                else
                {
                    // Text that does not split into three parts is returned unchanged.
                    result = text.ToString();
                }
            }
            return result;

        }

    }
}
