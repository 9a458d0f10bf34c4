// Stand-in for InputKit's CheckBox (Plugin.InputKit.Shared.Controls) and its Abstraction namespace. A
// tap toggles IsChecked, which binds TwoWay by default; the box's look is kept as bindable properties
// that triggers can set, and nothing draws it.
using Plugin.InputKit.Shared.Abstraction;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Abstraction
{
    /// <summary>
    /// An input that can be required and says whether its value passes.
    /// </summary>
    public interface IValidatable
    {
        bool IsRequired { get; set; }

        bool IsValidated { get; }
    }
}

namespace Plugin.InputKit.Shared.Controls
{
    public class CheckBox : View, IValidatable
    {
        public enum CheckType
        {
            Box,
            Check,
            Cross,
            Material,
        }

        /// <summary>
        /// No property-changed callback is attached, so a tap or a binding that sets IsChecked only
        /// stores the value; InputKit's CheckBox also raises its CheckChanged event when the value
        /// changes, and this stub has no such event.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);

        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Box);

        public static readonly BindableProperty BoxBackgroundColorProperty =
            BindableProperty.Create(nameof(BoxBackgroundColor), typeof(Color), typeof(CheckBox), Color.Default);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CheckBox), Color.Default);

        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(CheckBox), Color.Default);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(CheckBox), 5f);

        public static readonly BindableProperty BoxSizeRequestProperty =
            BindableProperty.Create(nameof(BoxSizeRequest), typeof(double), typeof(CheckBox), 25d);

        public CheckBox()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsChecked = !IsChecked) });
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public CheckType Type
        {
            get => (CheckType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public Color BoxBackgroundColor
        {
            get => (Color)GetValue(BoxBackgroundColorProperty);
            set => SetValue(BoxBackgroundColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public float CornerRadius
        {
            get => (float)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public double BoxSizeRequest
        {
            get => (double)GetValue(BoxSizeRequestProperty);
            set => SetValue(BoxSizeRequestProperty, value);
        }

        public bool IsRequired { get; set; }

        public bool IsValidated => !IsRequired || IsChecked;
    }
}
