/*
 * A ContentView that wraps one Button and exposes Command, ButtonStyle and FontSize as bindable
 * properties. The constructor builds the button, hooks its Clicked event and applies the style
 * once. Later ButtonStyle changes reapply the style through the property-changed callback.
 * FontSize changes are copied to the button only when they are positive. A click first raises
 * SignIn, then runs Command if it allows execution with a null parameter.
 */
using System;
using System.Windows.Input;
using PelreRio.Enums;
using Xamarin.Forms;

namespace PelreRio.Components
{
    /// <summary>
    /// "Sign in with Apple" button in Apple's black, white or outlined white style. A tap raises
    /// SignIn and runs Command; the sign-in itself is the iOS head's IAppleSignInService.
    /// </summary>
    public class AppleSignInButton : ContentView
    {
        private readonly Button _button;

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(AppleSignInButton), null);

        public static readonly BindableProperty ButtonStyleProperty = BindableProperty.Create(
            nameof(ButtonStyle), typeof(AppleSignInButtonStyle), typeof(AppleSignInButton), AppleSignInButtonStyle.Black,
            propertyChanged: (bindable, oldValue, newValue) => ((AppleSignInButton)bindable).UpdateStyle());

        /// <summary>
        /// -1 keeps the platform's button size.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            nameof(FontSize), typeof(double), typeof(AppleSignInButton), -1d,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                // The default of -1, and any zero or negative value, leave the button's FontSize
                // untouched, so the platform size stays.
                if ((double)newValue > 0)
                    ((AppleSignInButton)bindable)._button.FontSize = (double)newValue;
            });

        public event EventHandler SignIn;

        public AppleSignInButton()
        {
            _button = new Button
            {
                Text = "Sign in with Apple",
                HeightRequest = 46,
                CornerRadius = 5,
                FontAttributes = FontAttributes.Bold
            };
            _button.Clicked += OnButtonClicked;
            // Needed here because a property left at its default (Black) never fires
            // propertyChanged, so the callback alone would never color the button.
            UpdateStyle();
            Content = _button;
        }

        /// <summary>
        /// The inner Button.
        /// </summary>
        public Button Button => _button;

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public AppleSignInButtonStyle ButtonStyle
        {
            get => (AppleSignInButtonStyle)GetValue(ButtonStyleProperty);
            set => SetValue(ButtonStyleProperty, value);
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            SignIn?.Invoke(this, EventArgs.Empty);
            // Command always receives null. A null Command, or one whose CanExecute(null) is
            // false, is skipped, but SignIn has already been raised.
            if (Command?.CanExecute(null) == true)
                Command.Execute(null);
        }

        private void UpdateStyle()
        {
            // Black gives white text on black. Any other style gives black text on white, and only
            // WhiteOutline adds the 1-unit black border.
            var isBlack = ButtonStyle == AppleSignInButtonStyle.Black;
            _button.BackgroundColor = isBlack ? Color.Black : Color.White;
            _button.TextColor = isBlack ? Color.White : Color.Black;
            _button.BorderColor = Color.Black;
            _button.BorderWidth = ButtonStyle == AppleSignInButtonStyle.WhiteOutline ? 1 : 0;
        }
    }
}
