// Stand-in for the CardsView package (namespace PanCardView), which NuGet does not serve here. Only the
// members the app uses. There is no swiping: the card at SelectedIndex is built from ItemTemplate and
// shown as the first child, so its texts are on screen; SelectedIndex is bound TwoWay. In place of a swipe,
// a tap on an indicator dot (x:Name "indicator1", "indicator2", ...) selects its card.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using PanCardView.EventArgs;
using Xamarin.Forms;

namespace PanCardView.EventArgs
{
    public class ItemAppearingEventArgs : System.EventArgs
    {
        public ItemAppearingEventArgs(int index, object item)
        {
            Index = index;
            Item = item;
        }

        public int Index { get; }
        public object Item { get; }
    }
}

namespace PanCardView
{
    public class CardsView : AbsoluteLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(IEnumerable), typeof(CardsView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).OnItemsSourceChanged(oldValue, newValue));

        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(
            nameof(SelectedIndex), typeof(int), typeof(CardsView), 0, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).ShowCurrentCard());

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
            nameof(ItemTemplate), typeof(DataTemplate), typeof(CardsView), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CardsView)bindable).ShowCurrentCard());

        private View _currentCard;

        public event System.EventHandler<ItemAppearingEventArgs> ItemAppearing;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>
        /// Read-only here and worked out from SelectedIndex each time it is read, whereas the
        /// package's CardsView has a settable, bindable SelectedItem.
        /// </summary>
        public object SelectedItem => ItemsSource?.Cast<object>().ElementAtOrDefault(SelectedIndex);

        private void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= OnCollectionChanged;
            }

            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += OnCollectionChanged;
            }

            ShowCurrentCard();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowCurrentCard();
        }

        private void ShowCurrentCard()
        {
            if (_currentCard != null)
            {
                Children.Remove(_currentCard);
                _currentCard = null;
            }

            foreach (var indicators in Children.OfType<Controls.IndicatorsControl>())
            {
                indicators.Show(this);
            }

            var item = SelectedItem;
            if (item == null || ItemTemplate == null)
            {
                return;
            }

            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var content = template.CreateContent();
            _currentCard = content as View ?? (content as ViewCell)?.View;
            if (_currentCard == null)
            {
                return;
            }

            _currentCard.BindingContext = item;
            SetLayoutFlags(_currentCard, AbsoluteLayoutFlags.All);
            SetLayoutBounds(_currentCard, new Rectangle(0, 0, 1, 1));
            Children.Insert(0, _currentCard);
            ItemAppearing?.Invoke(this, new ItemAppearingEventArgs(SelectedIndex, item));
        }
    }

    public class CarouselView : CardsView
    {
        /// <summary>
        /// Nothing reads these three plain properties, so setting them has no effect here, unlike
        /// the package, where they change how the cards are navigated.
        /// </summary>
        public bool IsCyclical { get; set; }
        public bool IsVerticalSwipeEnabled { get; set; }
        public bool IsAutoInteractionRunning { get; set; }
    }
}

namespace PanCardView.Controls
{
    /// <summary>
    /// The dots under the cards, one per card in the selected or unselected style; a tap on a dot selects its card.
    /// </summary>
    public class IndicatorsControl : StackLayout
    {
        public static readonly BindableProperty SelectedIndicatorStyleProperty = BindableProperty.Create(
            nameof(SelectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl));

        public static readonly BindableProperty UnselectedIndicatorStyleProperty = BindableProperty.Create(
            nameof(UnselectedIndicatorStyle), typeof(Style), typeof(IndicatorsControl));

        public IndicatorsControl()
        {
            Orientation = StackOrientation.Horizontal;
        }

        public Style SelectedIndicatorStyle
        {
            get => (Style)GetValue(SelectedIndicatorStyleProperty);
            set => SetValue(SelectedIndicatorStyleProperty, value);
        }

        public Style UnselectedIndicatorStyle
        {
            get => (Style)GetValue(UnselectedIndicatorStyleProperty);
            set => SetValue(UnselectedIndicatorStyleProperty, value);
        }

        internal void Show(CardsView cards)
        {
            Children.Clear();
            var count = cards.ItemsSource?.Cast<object>().Count() ?? 0;
            for (var i = 0; i < count; i++)
            {
                var index = i;
                var dot = new Frame
                {
                    StyleId = "indicator" + (i + 1),
                    Style = i == cards.SelectedIndex ? SelectedIndicatorStyle : UnselectedIndicatorStyle,
                    WidthRequest = 10,
                    HeightRequest = 10,
                    CornerRadius = 5,
                    Padding = 0,
                    HasShadow = false,
                };
                dot.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => cards.SelectedIndex = index) });
                Children.Add(dot);
            }
        }
    }
}
