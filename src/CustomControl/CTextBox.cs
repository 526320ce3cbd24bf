/*
 * Mirrors a bindable Title into the Entry's Placeholder.
 */
using Xamarin.Forms;

namespace GARSALIX.CustomControl
{
    // An Entry whose Title shows as its placeholder.
    public class CTextBox : Entry
    {
        /// <summary>
        /// The change callback copies each new Title to Placeholder; setting Placeholder directly
        /// does not update Title.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(CTextBox), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CTextBox)bindable).Placeholder = (string)newValue);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }
}
