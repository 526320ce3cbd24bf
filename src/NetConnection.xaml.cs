/*
 * Offline screen: Retry checks the connection and, once the device is online, makes the page given
 * at construction the app's main page again.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GARSALIX.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NetConnection : ContentPage
    {
        Page cPage;

        public NetConnection()
        {
            InitializeComponent();
        }

        public NetConnection(Page page)
        {
            InitializeComponent();
            cPage = page;
        }

        private void Retry_Clicked(object sender, EventArgs e)
        {
            // Goes back only once the device is online again.
            if (App.ChkConnection())
            {
                // When built with the parameterless constructor, cPage is null, so Retry starts
                // over at a new MainPage.
                Application.Current.MainPage = cPage ?? new MainPage();
            }
        }
    }
}
