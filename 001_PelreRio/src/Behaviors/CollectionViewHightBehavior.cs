/*
 * Keeps a CollectionView's HeightRequest in step with how many items it holds. Attaching
 * subscribes to the view's PropertyChanged and, when ItemsSource raises CollectionChanged, to that
 * collection too. Each ItemsSource swap moves the collection subscription to the new source, and
 * every swap or item change recalculates the height. The two fields are the shared state: the
 * attached view and the collection currently subscribed to. OnAttachedTo must run before any
 * handler fires, because ObserveItems and UpdateHeight read _collectionView.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using Xamarin.Forms;

namespace PelreRio.Behaviors
{
    /// <summary>
    /// Sizes a CollectionView to its items: HeightRequest = HeaderHeight + items × ItemHeight,
    /// kept between MinimumHeight (room for the empty view) and MaximumHeight (then it scrolls).
    /// Follows changes of ItemsSource and of an observable collection's items.
    /// </summary>
    public class CollectionViewHightBehavior : Behavior<CollectionView>
    {
        private CollectionView _collectionView;
        private INotifyCollectionChanged _observedItems;

        public double ItemHeight { get; set; } = 40d;

        public double HeaderHeight { get; set; } = 30d;

        public double MinimumHeight { get; set; } = 80d;

        public double MaximumHeight { get; set; } = 300d;

        protected override void OnAttachedTo(CollectionView bindable)
        {
            base.OnAttachedTo(bindable);
            _collectionView = bindable;
            _collectionView.PropertyChanged += OnCollectionViewPropertyChanged;
            ObserveItems();
            UpdateHeight();
        }

        protected override void OnDetachingFrom(CollectionView bindable)
        {
            bindable.PropertyChanged -= OnCollectionViewPropertyChanged;
            // _observedItems is null when ItemsSource was null or was not an observable
            // collection, so there is nothing to unsubscribe.
            if (_observedItems != null)
                _observedItems.CollectionChanged -= OnItemsChanged;
            _observedItems = null;
            _collectionView = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnCollectionViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != ItemsView.ItemsSourceProperty.PropertyName)
                return;

            ObserveItems();
            UpdateHeight();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
            => UpdateHeight();

        private void ObserveItems()
        {
            // Unsubscribing from the previous source first stops a replaced collection from still
            // changing this view's height.
            if (_observedItems != null)
                _observedItems.CollectionChanged -= OnItemsChanged;
            _observedItems = _collectionView.ItemsSource as INotifyCollectionChanged;
            if (_observedItems != null)
                _observedItems.CollectionChanged += OnItemsChanged;
        }

        private void UpdateHeight()
        {
            // With the defaults, 5 items give 30 + 5 × 40 = 230, which is inside the range. 0
            // items give 30, raised to 80. 10 items give 430, capped at 300.
            var height = HeaderHeight + Count(_collectionView.ItemsSource) * ItemHeight;
            // Min is applied before Max, so if MinimumHeight is larger than MaximumHeight the
            // result is always MinimumHeight.
            _collectionView.HeightRequest = Math.Max(MinimumHeight, Math.Min(MaximumHeight, height));
        }

        private static int Count(IEnumerable items)
        {
            if (items == null)
                return 0;
            // ICollection reports its count directly; any other sequence is enumerated once just
            // to count it.
            if (items is ICollection collection)
                return collection.Count;

            var count = 0;
            foreach (var _ in items)
                count++;
            return count;
        }
    }
}
