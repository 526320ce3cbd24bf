using Xamarin.Forms;

namespace GARSALIX
{
    // The signed-in app: one tab bar whose second tab is the cart.
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
        }
    }
}
