/*
 * A ContentView built in code that stacks an Entry over a one-unit white underline. Each bindable
 * property reaches the inner Entry through a binding whose source is the component. EntryText is
 * two way, so text typed into the Entry is written back to EntryText and on to whatever a page
 * binds to it. The class has no callbacks or error state; its only runtime changes come through
 * these bindings.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace PelreRio.Components
{
    /// <summary>
    /// Entry for dark backgrounds (the login screen): white text over a white underline. Built in
    /// code around an Entry whose Placeholder shows PlaceholderText.
    /// </summary>
    public class CustomWhiteEntryComponent : ContentView
    {
        private readonly Entry _entry;

        /// <summary>
        /// TwoWay by default, so a page binding to EntryText with no mode given still receives the
        /// typed text.
        /// </summary>
        public static readonly BindableProperty EntryTextProperty = BindableProperty.Create(
            nameof(EntryText), typeof(string), typeof(CustomWhiteEntryComponent), null, BindingMode.TwoWay);

        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create(
            nameof(PlaceholderText), typeof(string), typeof(CustomWhiteEntryComponent), null);

        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(
            nameof(IsPassword), typeof(bool), typeof(CustomWhiteEntryComponent), false);

        public static readonly BindableProperty KeyboardTypeProperty = BindableProperty.Create(
            nameof(KeyboardType), typeof(Keyboard), typeof(CustomWhiteEntryComponent), Keyboard.Default);

        public static readonly BindableProperty EntryReturnTypeProperty = BindableProperty.Create(
            nameof(EntryReturnType), typeof(ReturnType), typeof(CustomWhiteEntryComponent), ReturnType.Default);

        public static readonly BindableProperty EntryReturnCommandProperty = BindableProperty.Create(
            nameof(EntryReturnCommand), typeof(ICommand), typeof(CustomWhiteEntryComponent), null);

        public CustomWhiteEntryComponent()
        {
            _entry = new Entry
            {
                TextColor = Color.White,
                PlaceholderColor = Color.FromRgba(255, 255, 255, 180),
                FontFamily = "Poppins_Regular",
                BackgroundColor = Color.Transparent
            };
            // Because source is this, the Entry's bindings ignore the component's BindingContext.
            // The page's context drives only the bindings set on the component's own properties.
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(EntryText), BindingMode.TwoWay, source: this));
            _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(PlaceholderText), source: this));
            _entry.SetBinding(Entry.IsPasswordProperty, new Binding(nameof(IsPassword), source: this));
            _entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(KeyboardType), source: this));
            _entry.SetBinding(Entry.ReturnTypeProperty, new Binding(nameof(EntryReturnType), source: this));
            // The Entry runs EntryReturnCommand when the return key is pressed; while the command
            // is null, pressing return runs nothing.
            _entry.SetBinding(Entry.ReturnCommandProperty, new Binding(nameof(EntryReturnCommand), source: this));
            _entry.SetBinding(IsEnabledProperty, new Binding(nameof(IsEnabled), source: this));

            // The underline is created inline and kept in no field, so nothing in this class
            // changes its color later.
            Content = new StackLayout
            {
                Spacing = 2,
                Children = { _entry, new BoxView { HeightRequest = 1, Color = Color.White } }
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

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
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
    }
}
