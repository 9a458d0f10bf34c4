/*
 * Shows a decimal amount in three labels: a sign, a whole-number part and a two-digit cents part.
 * The labels are declared in the XAML half of this partial class. Setting Value or TextColor runs
 * a change callback that rewrites the labels' text or colour.
 */
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoneyDisplayComponent : StackLayout
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(decimal), typeof(MoneyDisplayComponent), default(decimal), BindingMode.TwoWay, null, (bindable, oldVal, newVal) =>
        {
            var self = (MoneyDisplayComponent)bindable;
            var value = (decimal)newVal;

            // Rounded to cents first, as the cents below are, so 12.999 shows 13 with 00 cents; the
            // cast then truncates toward zero, so 12.75 shows 12 and -3.5 shows -3; values outside
            // the int range throw OverflowException.
            self.intValue.Text = $"{(int)System.Math.Round(value, 2)}";

            // The "es" culture uses a comma as decimal separator, and "0.00" always gives two
            // digits after it, so the last two characters are the cents whatever the separator.
            // For example, 12.999 becomes "13,00" and gives "00", and -3.5 becomes "-3,50" and
            // gives "50", so the cents label never carries a sign.
            var roundedValue = System.Math.Round(value, 2).ToString("0.00", new CultureInfo("es"));
            var decimalPart = roundedValue.Substring(roundedValue.Length - 2, 2);

            self.decimalValue.Text = decimalPart;

        });

        /// <summary>
        /// Applies one colour to all three labels, so the sign, whole part and cents always match.
        /// </summary>
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(MoneyDisplayComponent), default(Color), BindingMode.TwoWay, null, (bindable, oldVal, newVal) =>
        {

            var self = (MoneyDisplayComponent)bindable;
            var color = (Color)newVal;

            self.moneySign.TextColor = color;
            self.intValue.TextColor = color;
            self.decimalValue.TextColor = color;

        });

        public decimal Value
        {
            get => (decimal)GetValue(ValueProperty);
            set
            {
                // Equal values return early, so assigning the same amount again raises no change
                // notification.
                if (decimal.Equals(Value, value))
                    return;
                SetValue(ValueProperty, value);
                OnPropertyChanged(nameof(Value));
            }
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set
            {
                if (TextColor == value)
                    return;
                SetValue(TextColorProperty, value);
                OnPropertyChanged(nameof(TextColor));
            }
        }

        /// <summary>
        /// Creates the named labels that both change callbacks write to.
        /// </summary>
        public MoneyDisplayComponent()
        {
            InitializeComponent();
        }
    }
}
