// Stand-in for the PanCardView package, which no registry serves here: only the members this app calls.
namespace PanCardView.EventArgs
{
    public class ItemAppearingEventArgs : System.EventArgs
    {
        public ItemAppearingEventArgs(object item, int index)
        {
            Item = item;
            Index = index;
        }

        public object Item { get; }
        public int Index { get; }
    }

    public class ItemSwipedEventArgs : System.EventArgs
    {
        public ItemSwipedEventArgs(object item, int index)
        {
            Item = item;
            Index = index;
        }

        public object Item { get; }
        public int Index { get; }
    }

    public class UserInteractedEventArgs : System.EventArgs
    {
    }
}
