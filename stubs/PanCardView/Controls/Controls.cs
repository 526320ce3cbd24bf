// Stand-in for the PanCardView package, which no registry serves here: only the members this app calls.
using Xamarin.Forms;

namespace PanCardView.Controls
{
    // The carousel's position dots; nothing to show here.
    public class IndicatorsControl : ContentView
    {
    }

    // The carousel's arrows; they keep their picture and show nothing.
    public class LeftArrowControl : ContentView
    {
        public ImageSource ImageSource { get; set; }
    }

    public class RightArrowControl : ContentView
    {
        public ImageSource ImageSource { get; set; }
    }
}
