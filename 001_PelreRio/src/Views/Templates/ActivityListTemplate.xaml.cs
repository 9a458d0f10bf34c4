/*
 * Exposes a bindable Items list on a CollectionView subclass and forwards each new value to
 * activitiesCollectionView's ItemsSource, so binding Items fills that inner list.
 */
using PelreRio.Converters;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.CommunityToolkit.UI.Views;
using System.Collections;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace PelreRio.Views.Templates
{
    public partial class ActivityListTemplate : CollectionView
    {
        public ActivityListTemplate()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty ItemsProperty =
            BindableProperty.Create("Items", typeof(System.Collections.Generic.IEnumerable<object>),
                typeof(ActivityListTemplate), null, BindingMode.OneWay,
                propertyChanged: (bindable, oldVal, newVal) =>
                {
                    ((ActivityListTemplate)bindable).activitiesCollectionView.ItemsSource = (IEnumerable)(System.Collections.Generic.IEnumerable<object>)newVal;
                });

        public System.Collections.Generic.IEnumerable<object> Items
        {
            get { return (System.Collections.Generic.IEnumerable<object>)GetValue(ItemsProperty); }
            set
            {
                // Returns early when the new value equals the current one, so assigning the same
                // list again makes no SetValue call.
                if (Equals(Items, value))
                    return;
                SetValue(ItemsProperty, value);
                OnPropertyChanged("Items");
            }
        }

    }
}
