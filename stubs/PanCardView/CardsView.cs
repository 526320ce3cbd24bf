// Stand-in for the PanCardView package, which no registry serves here: only the members this app calls.
using System.Collections;
using System.Linq;
using PanCardView.EventArgs;
using Xamarin.Forms;

namespace PanCardView
{
    public delegate void CardsViewEventHandler<TArgs>(CardsView view, TArgs e);

    // Shows one item of ItemsSource at a time, made from ItemTemplate. The shown item's view is
    // CurrentView, the first of Children; controls written inside the view in XAML follow it.
    public class CardsView : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(CardsView), null,
            propertyChanged: (b, o, n) => ((CardsView)b).OnItemsSourceChanged());

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView), null,
            propertyChanged: (b, o, n) => ((CardsView)b).ShowItem());

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(CardsView), 0,
            coerceValue: (b, v) => ((CardsView)b).Clamp((int)v),
            propertyChanged: (b, o, n) => ((CardsView)b).ShowItem());

        public static readonly BindableProperty IsCyclicalProperty = BindableProperty.Create(
            nameof(IsCyclical), typeof(bool), typeof(CardsView), false);

        public static readonly BindableProperty IsPanInteractionEnabledProperty = BindableProperty.Create(
            nameof(IsPanInteractionEnabled), typeof(bool), typeof(CardsView), true);

        public event CardsViewEventHandler<ItemAppearingEventArgs> ItemAppearing;
        public event CardsViewEventHandler<ItemSwipedEventArgs> ItemSwiped;
        public event CardsViewEventHandler<UserInteractedEventArgs> UserInteracted;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public bool IsCyclical
        {
            get => (bool)GetValue(IsCyclicalProperty);
            set => SetValue(IsCyclicalProperty, value);
        }

        public bool IsPanInteractionEnabled
        {
            get => (bool)GetValue(IsPanInteractionEnabledProperty);
            set => SetValue(IsPanInteractionEnabledProperty, value);
        }

        public int ItemsCount => ItemsSource?.Cast<object>().Count() ?? 0;

        // The view made from ItemTemplate for the shown item; null while there is none.
        public View CurrentView { get; private set; }

        public object CurrentItem => ItemsCount == 0 ? null : ItemsSource.Cast<object>().ElementAt(Clamp(SelectedIndex));

        // A user's swipe: to the left shows the next item, to the right the previous one.
        // Returns false, changing nothing, when panning is off or there is nowhere to go.
        public bool Swipe(bool toLeft)
        {
            int count = ItemsCount;
            if (!IsPanInteractionEnabled || count == 0)
                return false;
            int index = SelectedIndex + (toLeft ? 1 : -1);
            if (index < 0 || index >= count)
            {
                if (!IsCyclical)
                    return false;
                index = (index + count) % count;
            }
            if (index == SelectedIndex)
                return false;
            UserInteracted?.Invoke(this, new UserInteractedEventArgs());
            SelectedIndex = index;
            ItemSwiped?.Invoke(this, new ItemSwipedEventArgs(CurrentItem, index));
            return true;
        }

        int Clamp(int index)
        {
            int count = ItemsCount;
            return count == 0 || index < 0 ? 0 : index >= count ? count - 1 : index;
        }

        void OnItemsSourceChanged()
        {
            // A new source starts at its first item.
            if (SelectedIndex != 0)
                SelectedIndex = 0;
            else
                ShowItem();
        }

        // Replaces the shown item's view with one made for the item at SelectedIndex.
        void ShowItem()
        {
            if (CurrentView != null)
                Children.Remove(CurrentView);
            CurrentView = null;

            object item = CurrentItem;
            if (item == null || ItemTemplate == null)
                return;

            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            object content = template.CreateContent();
            View view = content as View ?? (content as ViewCell)?.View;
            if (view == null)
                return;
            view.BindingContext = item;
            Children.Insert(0, view);
            CurrentView = view;
            ItemAppearing?.Invoke(this, new ItemAppearingEventArgs(item, SelectedIndex));
        }
    }

    public class CarouselView : CardsView
    {
    }
}
