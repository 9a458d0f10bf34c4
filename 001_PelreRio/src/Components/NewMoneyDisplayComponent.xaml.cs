/*
 * Shows a currency sign label and an amount label, created by InitializeComponent from the
 * matching XAML, and drives both from bindable properties. The Value and Hidden callbacks both
 * write the amount label, so whichever changes last decides between the five-asterisk mask and the
 * stored text. Currency writes only the sign label, and TextColor paints both labels. Balance sits
 * in a plain field with change notification.
 */
using Xamarin.Forms;

namespace PelreRio.Components
{
    public partial class NewMoneyDisplayComponent : StackLayout
    {
        /// <summary>
        /// The new string goes into the amount label unless masked, and a null Value leaves that label
        /// with null text.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create("Value", typeof(string), typeof(NewMoneyDisplayComponent), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
            {
                var element = (NewMoneyDisplayComponent)bindable;
                string treatedvalue = ((string)newVal);
                // Hidden is read at this moment, so a Value set while masked stays behind the
                // asterisks until the Hidden callback reads Value back.
                element.intValue.Text = element.Hidden ? "*****" : treatedvalue?.ToString();
            });

        /// <summary>
        /// Unmasking re-renders from the stored Value rather than the label, so the latest text
        /// appears even if Value changed while masked.
        /// </summary>
        public static readonly BindableProperty HiddenProperty =
                                BindableProperty.Create("Hidden", typeof(bool), typeof(NewMoneyDisplayComponent), false,
                                                        BindingMode.TwoWay,
                                                        propertyChanged: (bindable, oldVal, newVal) =>
                                                        {
                                                            var element = (NewMoneyDisplayComponent)bindable;
                                                            var inputHidden = (bool)newVal;
                                                            var text = element.Value;
                                                            // A null Value becomes an empty string here, unlike
                                                            // in the Value callback; Value null with Hidden
                                                            // going true then false ends with empty text.
                                                            element.intValue.Text = inputHidden ? "*****" : text ?? "";
                                                        });

        public static readonly BindableProperty TextColorProperty =
                        BindableProperty.Create("TextColor", typeof(Color), typeof(NewMoneyDisplayComponent), default(Color), BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
                        {
                            var element = (NewMoneyDisplayComponent)bindable;
                            var color = (Color)newVal;
                            // The default(Color) initial value does not fire this callback, so the
                            // labels keep their XAML colors until TextColor is first set.
                            element.moneySign.TextColor = color;
                            element.intValue.TextColor = color;
                        });

        public static readonly BindableProperty CurrencyProperty =
BindableProperty.Create("Currency", typeof(string), typeof(NewMoneyDisplayComponent), null, BindingMode.TwoWay, propertyChanged: (bindable, oldVal, newVal) =>
{
    var element = (NewMoneyDisplayComponent)bindable;
    string treatedvalue = ((string)newVal);
    // Hidden does not affect the sign, so the symbol stays visible while the amount is masked.
    element.moneySign.Text = treatedvalue;
});

        decimal balance;

        public NewMoneyDisplayComponent()
        {
            // Must run before any property is set, because every callback writes to intValue or
            // moneySign.
            InitializeComponent();
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set
            {
                // Bindings write through SetValue and bypass this setter, so this check only
                // guards direct assignments.
                if (Value == value)
                {
                    return;
                }

                SetValue(ValueProperty, value);
                OnPropertyChanged(nameof(Value));
            }
        }
        public bool Hidden
        {
            get => (bool)GetValue(HiddenProperty);
            set
            {
                if (Hidden == value) return;
                SetValue(HiddenProperty, value);
                OnPropertyChanged(nameof(Hidden));
            }
        }

        public decimal Balance
        {
            get => balance;
            set
            {
                // Decimal equality ignores scale, so setting 10.0m over 10m returns here with no
                // notification.
                if (balance == value) return;
                balance = value;
                OnPropertyChanged(nameof(Balance));
            }
        }

        public string Currency
        {
            get => (string)GetValue(CurrencyProperty);
            set
            {
                if (Currency == value)
                {
                    return;
                }

                SetValue(CurrencyProperty, value);
                OnPropertyChanged(nameof(Currency));
            }
        }
        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set
            {
                if (TextColor == value) return;
                SetValue(TextColorProperty, value);
                OnPropertyChanged(nameof(TextColor));
            }
        }
    }
}
