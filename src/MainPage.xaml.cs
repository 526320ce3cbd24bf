/*
 * Tabbed root page shown at launch, with tabs from XAML and a white background.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace GARSALIX.Views
{
	[DesignTimeVisible(false)]
	public partial class MainPage : TabbedPage
	{
		public MainPage()
		{
			InitializeComponent();
            BackgroundColor = Color.White;
		}
	}
}
