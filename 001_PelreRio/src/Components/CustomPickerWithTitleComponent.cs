/*
 * A ContentView built in code that stacks a title label, a Picker, a one-unit underline and an
 * error label. Items, selected item, selected index and IsEnabled are bound from this component to
 * the inner Picker, with the component as the binding source. Selected item and selected index are
 * two way, so the user's choice flows back out. Only HasErrors has a property-changed callback,
 * and UpdateError is the only code that recolors the underline or shows the error label. ErrorText
 * only supplies that label's text.
 */
using System.Collections;
using Xamarin.Forms;

namespace PelreRio.Components
{
    /// <summary>
    /// Picker with a small title above it, an underline, and ErrorText shown in red while HasErrors
    /// is set. Items, selected item and selected index pass straight to the inner Picker.
    /// </summary>
    public class CustomPickerWithTitleComponent : ContentView
    {
        /// <summary>
        /// Gray used for the title and the normal underline, and the color the underline returns to
        /// when HasErrors is cleared.
        /// </summary>
        private static readonly Color _gray = Color.FromHex("#858C94");

        private readonly Picker _picker;
        private readonly BoxView _underline;
        private readonly Label _errorLabel;

        public static readonly BindableProperty CustomPickerItemsProperty = BindableProperty.Create(
            nameof(CustomPickerItems), typeof(IList), typeof(CustomPickerWithTitleComponent), null);

        /// <summary>
        /// TwoWay by default, so a page binding with no mode given still receives the user's pick.
        /// </summary>
        public static readonly BindableProperty CustomPickerSelectedItemProperty = BindableProperty.Create(
            nameof(CustomPickerSelectedItem), typeof(object), typeof(CustomPickerWithTitleComponent), null, BindingMode.TwoWay);

        /// <summary>
        /// The default of -1 is the index Picker uses for no selection.
        /// </summary>
        public static readonly BindableProperty CustomPickerSelectedIndexProperty = BindableProperty.Create(
            nameof(CustomPickerSelectedIndex), typeof(int), typeof(CustomPickerWithTitleComponent), -1, BindingMode.TwoWay);

        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(
            nameof(TitleText), typeof(string), typeof(CustomPickerWithTitleComponent), null);

        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(
            nameof(ErrorText), typeof(string), typeof(CustomPickerWithTitleComponent), null);

        public static readonly BindableProperty HasErrorsProperty = BindableProperty.Create(
            nameof(HasErrors), typeof(bool), typeof(CustomPickerWithTitleComponent), false,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomPickerWithTitleComponent)bindable).UpdateError());

        public CustomPickerWithTitleComponent()
        {
            var titleLabel = new Label
            {
                Padding = new Thickness(5, 0),
                FontSize = 12,
                FontFamily = "Poppins_SemiBold",
                TextColor = _gray
            };
            titleLabel.SetBinding(Label.TextProperty, new Binding(nameof(TitleText), source: this));

            _picker = new Picker
            {
                TextColor = Color.Black,
                FontFamily = "Poppins_Regular",
                BackgroundColor = Color.Transparent
            };
            // Because source is this, these bindings ignore the component's BindingContext. A
            // page's own bindings to CustomPickerItems and the other properties still resolve
            // against the page as usual.
            _picker.SetBinding(Picker.ItemsSourceProperty, new Binding(nameof(CustomPickerItems), source: this));
            _picker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(CustomPickerSelectedItem), BindingMode.TwoWay, source: this));
            // Picker keeps SelectedItem and SelectedIndex in step, so through these two-way
            // bindings, setting either one from outside also updates the other.
            _picker.SetBinding(Picker.SelectedIndexProperty, new Binding(nameof(CustomPickerSelectedIndex), BindingMode.TwoWay, source: this));
            _picker.SetBinding(IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));

            _underline = new BoxView { HeightRequest = 1, Color = _gray };

            // Hidden until HasErrors becomes true; UpdateError is the only code that changes this.
            _errorLabel = new Label
            {
                FontSize = 12,
                FontFamily = "Poppins_Regular",
                TextColor = Color.Red,
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = false
            };
            _errorLabel.SetBinding(Label.TextProperty, new Binding(nameof(ErrorText), source: this));

            Content = new StackLayout
            {
                Spacing = 2,
                Children = { titleLabel, _picker, _underline, _errorLabel }
            };
        }

        /// <summary>
        /// The inner Picker.
        /// </summary>
        public Picker Picker => _picker;

        public IList CustomPickerItems
        {
            get => (IList)GetValue(CustomPickerItemsProperty);
            set => SetValue(CustomPickerItemsProperty, value);
        }

        /// <summary>
        /// The binding that gives each item's text, as Picker.ItemDisplayBinding. A plain property,
        /// so that XAML hands over the Binding itself ("{Binding Name}") instead of binding it.
        /// </summary>
        public BindingBase CustomPickerItemDisplay
        {
            // The value lives on the Picker, not in a bindable property of this component, so a
            // binding on this component cannot target it.
            get => _picker.ItemDisplayBinding;
            set => _picker.ItemDisplayBinding = value;
        }

        public object CustomPickerSelectedItem
        {
            get => GetValue(CustomPickerSelectedItemProperty);
            set => SetValue(CustomPickerSelectedItemProperty, value);
        }

        public int CustomPickerSelectedIndex
        {
            get => (int)GetValue(CustomPickerSelectedIndexProperty);
            set => SetValue(CustomPickerSelectedIndexProperty, value);
        }

        public string TitleText
        {
            get => (string)GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        public bool HasErrors
        {
            get => (bool)GetValue(HasErrorsProperty);
            set => SetValue(HasErrorsProperty, value);
        }

        private void UpdateError()
        {
            // HasErrors true gives a red underline and shows the label, even when ErrorText is
            // empty. False gives a gray underline and hides the label.
            _underline.Color = HasErrors ? Color.Red : _gray;
            _errorLabel.IsVisible = HasErrors;
        }
    }
}
