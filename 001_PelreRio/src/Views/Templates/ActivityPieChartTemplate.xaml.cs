/*
 * Shows a Microcharts pie chart and a label with the current year. The constructor creates the
 * chart once; the bindable ItemsSource property then feeds it, with its change callback copying
 * new entries into the chart and forcing a relayout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityPieChartTemplate : StackLayout
    {
        /// <summary>
        /// Binds two-way by default, and OnNewItemsAdded runs whenever the stored value changes.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<ChartEntry>), typeof(ActivityPieChartTemplate), null, BindingMode.TwoWay, null, OnNewItemsAdded);

        public ActivityPieChartTemplate()
        {
            InitializeComponent();

            // The callback assigns Entries to this chart instance, so it must exist before any
            // ItemsSource value arrives.
            totalPieChart.Chart = new PieChart
            {
                LabelMode = LabelMode.RightOnly,
                GraphPosition = GraphPosition.Center,
                LabelTextSize = 50,
                LabelColor = SKColor.Parse("#000000"),
                IsAnimated = false
            };

            currentYear.Text = string.Format("Año {0}", DateTime.Now.Year);
        }

        public IEnumerable<ChartEntry> ItemsSource
        {
            get => (IEnumerable<ChartEntry>)GetValue(ItemsSourceProperty);
            set
            {
                // Equal values return early, so no redundant property-changed notification is
                // raised.
                if (Equals(ItemsSource, value))
                    return;

                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        private static void OnNewItemsAdded(BindableObject bindable, object oldVal, object newVal)
        {
            var templatedList = (ActivityPieChartTemplate)bindable;
            var nendVal = ((IEnumerable<ChartEntry>)newVal)?.ToList();

            // A null or empty source leaves the previous entries on screen rather than clearing
            // the chart.
            if (nendVal != null && nendVal.Count > 0)
            {
                templatedList.totalPieChart.Chart.Entries = nendVal;
            }

            templatedList.ForceLayout();
            templatedList.UpdateChildrenLayout();
        }
    }
}
