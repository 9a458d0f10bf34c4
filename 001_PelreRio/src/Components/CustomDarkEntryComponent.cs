/*
 * A ContentView built in code that stacks an Entry, a one-unit underline, a help label and an
 * error label. Most bindable properties reach the inner Entry through bindings whose source is the
 * component itself. EntryText is bound two way, so typed text flows back out, and IsEnabled is
 * relayed the same way. ErrorText, HasErrors and UnderText each call UpdateHelpTexts when they
 * change, and that method is the only place the underline color and the two labels' visibility are
 * set.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace PelreRio.Components
{
    /// <summary>
    /// Form entry for light pages: dark text over an underline, an optional help text under it,
    /// and, while HasErrors is set, the underline in red and ErrorText below. Built in code around
    /// an Entry whose Placeholder shows PlaceholderText.
    /// </summary>
    public class CustomDarkEntryComponent : ContentView
    {
        /// <summary>
        /// Gray used for the placeholder, the underline and the help text, and the underline color
        /// restored when HasErrors is cleared.
        /// </summary>
        private static readonly Color _gray = Color.FromHex("#858C94");

        private readonly Entry _entry;
        private readonly BoxView _underline;
        private readonly Label _errorLabel;
        private readonly Label _underTextLabel;

        /// <summary>
        /// TwoWay is the default mode, so a page binding to EntryText with no mode given still
        /// receives what the user types.
        /// </summary>
        public static readonly BindableProperty EntryTextProperty = BindableProperty.Create(
            nameof(EntryText), typeof(string), typeof(CustomDarkEntryComponent), null, BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(
            nameof(PlaceholderText), typeof(string), typeof(CustomDarkEntryComponent), null);

        public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(
            nameof(ErrorText), typeof(string), typeof(CustomDarkEntryComponent), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomDarkEntryComponent)bindable).UpdateHelpTexts());

        public static readonly BindableProperty HasErrorsProperty = BindableProperty.Create(
            nameof(HasErrors), typeof(bool), typeof(CustomDarkEntryComponent), false,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomDarkEntryComponent)bindable).UpdateHelpTexts());

        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
            nameof(IsPassword), typeof(bool), typeof(CustomDarkEntryComponent), false);

        /// <summary>
        /// The default, int.MaxValue, puts no practical limit on length; the value goes straight to
        /// the Entry's MaxLength.
        /// </summary>
        public static readonly BindableProperty MaxLenghtProperty = BindableProperty.Create(
            nameof(MaxLenght), typeof(int), typeof(CustomDarkEntryComponent), int.MaxValue);

        public static readonly BindableProperty UnderTextProperty = BindableProperty.Create(
            nameof(UnderText), typeof(string), typeof(CustomDarkEntryComponent), null,
            propertyChanged: (bindable, oldValue, newValue) => ((CustomDarkEntryComponent)bindable).UpdateHelpTexts());

        public static readonly BindableProperty KeyboardTypeProperty = BindableProperty.Create(
            nameof(KeyboardType), typeof(Keyboard), typeof(CustomDarkEntryComponent), Keyboard.Default);

        public static readonly BindableProperty EntryReturnTypeProperty = BindableProperty.Create(
            nameof(EntryReturnType), typeof(ReturnType), typeof(CustomDarkEntryComponent), ReturnType.Default);

        public static readonly BindableProperty EntryReturnCommandProperty = BindableProperty.Create(
            nameof(EntryReturnCommand), typeof(ICommand), typeof(CustomDarkEntryComponent), null);

        public CustomDarkEntryComponent()
        {
            _entry = new Entry
            {
                TextColor = Color.Black,
                PlaceholderColor = _gray,
                FontFamily = "Poppins_Regular",
                BackgroundColor = Color.Transparent
            };
            // Because source is this, these bindings ignore the component's BindingContext. A
            // page's own bindings on EntryText and the other properties still resolve against the
            // page's context as usual.
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(EntryText), BindingMode.TwoWay, source: this));
            _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(PlaceholderText), source: this));
            _entry.SetBinding(Entry.IsPasswordProperty, new Binding(nameof(IsPassword), source: this));
            _entry.SetBinding(InputView.MaxLengthProperty, new Binding(nameof(MaxLenght), source: this));
            _entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(KeyboardType), source: this));
            _entry.SetBinding(Entry.ReturnTypeProperty, new Binding(nameof(EntryReturnType), source: this));
            _entry.SetBinding(Entry.ReturnCommandProperty, new Binding(nameof(EntryReturnCommand), source: this));
            _entry.SetBinding(IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));

            _underline = new BoxView { HeightRequest = 1, Color = _gray };

            // Starts hidden, because no callback has run yet; it appears only when HasErrors
            // becomes true.
            _errorLabel = new Label
            {
                FontSize = 12,
                FontFamily = "Poppins_Regular",
                TextColor = Color.Red,
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = false
            };
            _errorLabel.SetBinding(Label.TextProperty, new Binding(nameof(ErrorText), source: this));

            // Starts hidden; setting UnderText to a non-empty string shows it through
            // UpdateHelpTexts, unless HasErrors is set.
            _underTextLabel = new Label
            {
                FontSize = 12,
                FontFamily = "Poppins_Regular",
                TextColor = _gray,
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = false
            };
            _underTextLabel.SetBinding(Label.TextProperty, new Binding(nameof(UnderText), source: this));

            // Stack order is entry, underline, help text, error text. UpdateHelpTexts never shows
            // the last two together.
            Content = new StackLayout
            {
                Spacing = 2,
                Children = { _entry, _underline, _underTextLabel, _errorLabel }
            };
        }

        /// <summary>
        /// The inner Entry.
        /// </summary>
        public Entry Entry => _entry;

        public string EntryText
        {
            get => (string)GetValue(EntryTextProperty);
            set => SetValue(EntryTextProperty, value);
        }

        public string PlaceholderText
        {
            get => (string)GetValue(PlaceholderTextProperty);
            set => SetValue(PlaceholderTextProperty, value);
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

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        public int MaxLenght
        {
            get => (int)GetValue(MaxLenghtProperty);
            set => SetValue(MaxLenghtProperty, value);
        }

        public string UnderText
        {
            get => (string)GetValue(UnderTextProperty);
            set => SetValue(UnderTextProperty, value);
        }

        public Keyboard KeyboardType
        {
            get => (Keyboard)GetValue(KeyboardTypeProperty);
            set => SetValue(KeyboardTypeProperty, value);
        }

        public ReturnType EntryReturnType
        {
            get => (ReturnType)GetValue(EntryReturnTypeProperty);
            set => SetValue(EntryReturnTypeProperty, value);
        }

        public ICommand EntryReturnCommand
        {
            get => (ICommand)GetValue(EntryReturnCommandProperty);
            set => SetValue(EntryReturnCommandProperty, value);
        }

        /// <summary>
        /// While HasErrors is set the underline is red and the error replaces the help text.
        /// </summary>
        private void UpdateHelpTexts()
        {
            // HasErrors true gives a red underline, shows the error label even if ErrorText is
            // empty, and hides the help text. False with UnderText "Required" gives a gray
            // underline with the help text shown. False with an empty UnderText hides both labels.
            _underline.Color = HasErrors ? Color.Red : _gray;
            _errorLabel.IsVisible = HasErrors;
            _underTextLabel.IsVisible = !HasErrors && !string.IsNullOrEmpty(UnderText);
        }
    }
}
