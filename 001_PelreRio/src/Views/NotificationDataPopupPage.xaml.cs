/*
 * Shows one notification in a popup: title, content and operation number are copied into labels
 * once, while the date label is bound through a converter. Tapping close or pressing back removes
 * every open popup, not only this one.
 */
using PelreRio.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationDataPopupPage : PopupPage
    {
        private readonly Notification _notification;

        public NotificationDataPopupPage(Notification notification)
        {
            InitializeComponent();
            _notification = notification;

            notificationTitle.Text = _notification.Title;
            notificationContent.Text = _notification.NotificationContent;
            notificationDate.SetBinding(Label.TextProperty, new Binding("NotificationTime", mode: BindingMode.OneWay, converter: new PelreRio.Converters.DateTimeHumanizerConverter()));
            notificationOperation.Text = _notification.OperationNumber;

            // The binding set above reads NotificationTime from this context, so the date label
            // stays empty until the notification is assigned here.
            notificationDate.BindingContext = _notification;
        }

        private void Close_Tapped(object sender, EventArgs e)
        {
            ClosePopup();
        }

        protected override bool OnBackButtonPressed()
        {
            ClosePopup();

            return false;
        }

        private async void ClosePopup()
        {
            // The callers do not wait for this call to finish.
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
