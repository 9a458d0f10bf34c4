/*
 * A popup page that shows a framed card with a title, a message and a slot for action views.
 * Setting ActionsPlaceHolder puts that view into the private _actions ContentView through the
 * property-changed callback. The title's color follows IsError through a private converter.
 * Proccess is a TaskCompletionSource created with the page; nothing shown here completes it, so
 * awaiting its Task waits until other code sets a result. OnApearing runs after the base
 * OnAppearing each time the page appears.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace PelreRio.Components.Dialogs.Base
{
    /// <summary>
    /// Popup with a title, a message and the actions a dialog places below them. Proccess
    /// completes with the user's answer.
    /// </summary>
    public class DialogBase : PopupPage
    {
        /// <summary>
        /// The callback is the only path into _actions, so a view added any other way is not shown
        /// in the card.
        /// </summary>
        public static readonly BindableProperty ActionsPlaceHolderProperty =
            BindableProperty.Create(nameof(ActionsPlaceHolder), typeof(View), typeof(DialogBase),
                propertyChanged: (bindable, oldValue, newValue) => ((DialogBase)bindable)._actions.Content = (View)newValue);

        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create(nameof(Message), typeof(string), typeof(DialogBase));

        public static readonly BindableProperty IsErrorProperty =
            BindableProperty.Create(nameof(IsError), typeof(bool), typeof(DialogBase), false);

        /// <summary>
        /// The shared popup navigator, read once per dialog and open to subclasses.
        /// </summary>
        protected readonly IPopupNavigation _popupNavigation = PopupNavigation.Instance;

        private readonly ContentView _actions = new ContentView();

        public DialogBase()
        {
            // This starting color equals the converter's non-error color, and the IsError binding
            // below sets the color anyway.
            var title = new Label { FontSize = 18, TextColor = Color.FromHex("#24358F") };
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            title.SetBinding(Label.TextColorProperty, new Binding(nameof(IsError), source: this,
                converter: new ErrorColorConverter()));

            var message = new Label { FontSize = 14 };
            message.SetBinding(Label.TextProperty, new Binding(nameof(Message), source: this));

            // Tapping the dimmed background does not close the dialog.
            CloseWhenBackgroundIsClicked = false;
            Content = new Frame
            {
                Margin = new Thickness(30),
                CornerRadius = 8,
                VerticalOptions = LayoutOptions.Center,
                Content = new StackLayout { Spacing = 20, Children = { title, message, _actions } }
            };
        }

        public View ActionsPlaceHolder
        {
            get => (View)GetValue(ActionsPlaceHolderProperty);
            set => SetValue(ActionsPlaceHolderProperty, value);
        }

        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public bool IsError
        {
            get => (bool)GetValue(IsErrorProperty);
            set => SetValue(IsErrorProperty, value);
        }

        public Action OnApearing { get; set; }

        /// <summary>
        /// Created once per dialog, and a TaskCompletionSource can complete only once, so each
        /// dialog object yields a single answer.
        /// </summary>
        public TaskCompletionSource<bool> Proccess { get; } = new TaskCompletionSource<bool>();

        protected override void OnAppearing()
        {
            base.OnAppearing();
            OnApearing?.Invoke();
        }

        private class ErrorColorConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => value is true ? Color.FromHex("#E53935") : Color.FromHex("#24358F");

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => throw new NotSupportedException();
        }
    }
}
