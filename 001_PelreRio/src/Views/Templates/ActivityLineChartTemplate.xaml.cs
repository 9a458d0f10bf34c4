/*
 * A Xamarin.Forms layout that shows a Microcharts line chart next to a caption and a total text,
 * driven by three bindable properties. New chart entries replace the chart's entry list and force
 * a relayout, the movement type chooses the caption shown in totalLabel, and the total string is
 * copied into totalReceived. The chart object is built once in the constructor, so the entries
 * callback expects it to exist already.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelreRio.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityLineChartTemplate : StackLayout
    {
        /// <summary>
        /// Each change of this value runs OnNewItemsAdded; with no default given, the value starts
        /// as null.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
          "ItemsSource",
          typeof(IEnumerable<Microcharts.ChartEntry>),
          typeof(ActivityLineChartTemplate),
          propertyChanged: OnNewItemsAdded
      );

        public static readonly BindableProperty MovementTypeProperty = BindableProperty.Create(
          "MovementType",
          typeof(MovementType),
          typeof(ActivityLineChartTemplate),
          defaultValue: MovementType.CashIn,
          defaultBindingMode: BindingMode.TwoWay,
          propertyChanged: (bindable, oldVal, newVal) =>
          {
              ((ActivityLineChartTemplate)bindable).totalLabel.Text = (MovementType)newVal == MovementType.Received || (MovementType)newVal == MovementType.Exchange
              ? "Total Recibido" : "Total Enviado";

          });

        public static readonly BindableProperty TotalReceivedProperty = BindableProperty.Create(
         "TotalReceived",
         typeof(string),
         typeof(ActivityLineChartTemplate),
         defaultBindingMode: BindingMode.TwoWay,
         propertyChanged: (bindable, oldVal, newVal) =>
         {
             ((ActivityLineChartTemplate)bindable).totalReceived.Text = (string)newVal;

         });

        public ActivityLineChartTemplate()
        {
            InitializeComponent();

            totalLineChart.Chart = new Microcharts.LineChart
            {
                LineMode = Microcharts.LineMode.Straight,
                LineSize = 5,
                LabelOrientation = Microcharts.Orientation.Horizontal,
                ValueLabelOrientation = Microcharts.Orientation.Horizontal,
                PointMode = Microcharts.PointMode.Square,
                LabelTextSize = 30,
                IsAnimated = false,
            };

            // The year is read once when the view is built and is not refreshed afterwards.
            currentYear.Text = $"Año {DateTime.Now.Year}";
        }

        public IEnumerable<Microcharts.ChartEntry> ItemsSource
        {
            get => (IEnumerable<Microcharts.ChartEntry>)GetValue(ItemsSourceProperty);
            set
            {
                // Equals on most enumerables compares references, so assigning the same collection
                // instance again is ignored here.
                if (Equals(ItemsSource, value)) return;

                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged();
            }
        }

        public MovementType MovementType
        {
            get => (MovementType)GetValue(MovementTypeProperty);
            set
            {
                if (MovementType == value) return;

                SetValue(MovementTypeProperty, value);

                OnPropertyChanged();
            }

        }

        public string TotalReceived
        {
            get => (string)GetValue(TotalReceivedProperty);
            set
            {
                // Ordinal comparison treats strings that differ only in case as different, so such
                // a value still counts as a change.
                if (string.Equals(TotalReceived, value, StringComparison.Ordinal))
                    return;

                SetValue(TotalReceivedProperty, value);
                OnPropertyChanged();
            }
        }

        static void OnNewItemsAdded(BindableObject bindable, object oldVal, object newVal)
        {
            var activityLineChart = (ActivityLineChartTemplate)bindable;

            // ToList reads the sequence once into a concrete list for the chart; a null source
            // yields null.
            var item = ((IEnumerable<Microcharts.ChartEntry>)newVal)?.ToList();

            // A null or empty source keeps the previous entries, so going from 12 points to an
            // empty list still shows the 12 points.
            if (item != null && item.Count() > 0)
            {
                activityLineChart.totalLineChart.Chart.Entries = item;
            }

            // Layout is recomputed after every change, even when the entries were not replaced.
            activityLineChart.ForceLayout();
            activityLineChart.UpdateChildrenLayout();

        }
    }
}
