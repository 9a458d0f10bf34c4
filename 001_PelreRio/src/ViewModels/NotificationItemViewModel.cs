/*
 * Presents one Notification as a bindable list item. The constructor copies the model's fields
 * into change-notifying properties through SetData, then wires OpenNotificationCommand to
 * OpenNotification. Opening an item marks it read both here and on the wrapped model, saves the
 * model through the repository, and only then shows a popup page for it. Each setter raises
 * PropertyChanged only when the new value differs, so repeated assignments stay silent.
 */
using PelreRio.Commands;
using PelreRio.Enums;
using PelreRio.Models;
using PelreRio.Repositories;
using PelreRio.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace PelreRio.ViewModels
{
    public class NotificationItemViewModel : INotifyPropertyChanged
    {
        #region Backfields

        /// <summary>
        /// The same model instance is changed and saved when the item is opened, so any other
        /// holder of this object also sees Readed become true.
        /// </summary>
        private readonly Notification _notification;
        private readonly INotificationsRepository _notificationsRepository;
        private string _notificationTitle;
        private string _notificationMessage;
        private DateTime _notificationDate;
        private string _content;
        private string _notificationOperationNumber;
        private PelreRioContact _from;
        private NotificationType _type;
        private bool _notificationReaded;
        private bool _isPending;
        private SandboxedCommand _openNotificationCommand;

        #endregion

        #region Constructors

        public NotificationItemViewModel(Notification notification, INotificationsRepository notificationsRepository)
        {
            _notification = notification;
            _notificationsRepository = notificationsRepository;
            // SetData runs inside the constructor, before any handler can subscribe, so the events
            // its setters raise reach no one and the properties simply start with the model's
            // values.
            SetData(notification);
            OpenNotificationCommand = new SandboxedCommand(OpenNotification);
        }

        #endregion

        #region Properties

        public string NotificationTitle
        {
            get { return _notificationTitle; }
            private set
            {
                // Ordinal comparison treats two nulls as equal and compares characters exactly, so
                // assigning "Alert" over "Alert" raises nothing, while "alert" over "Alert" raises
                // a change.
                if (string.Equals(_notificationTitle, value, StringComparison.Ordinal))
                    return;

                _notificationTitle = value;
                OnPropertyChanged(nameof(NotificationTitle));
            }
        }

        public string NotificationMessage
        {
            get { return _notificationMessage; }
            private set
            {
                if (string.Equals(_notificationMessage, value, StringComparison.Ordinal))
                    return;

                _notificationMessage = value;
                OnPropertyChanged(nameof(NotificationMessage));
            }
        }

        public DateTime NotificationDate
        {
            get { return _notificationDate; }
            private set
            {
                // DateTime equality compares ticks only, not Kind, so two dates with equal ticks
                // but different Kind count as equal and raise no event.
                if (_notificationDate.Equals(value))
                    return;

                _notificationDate = value;
                OnPropertyChanged(nameof(NotificationDate));
            }
        }

        public string Content
        {
            get { return _content; }
            private set
            {
                if (string.Equals(_content, value, StringComparison.Ordinal))
                    return;

                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }

        public string NotificationOperationNumber
        {
            get { return _notificationOperationNumber; }
            private set
            {
                if (string.Equals(_notificationOperationNumber, value, StringComparison.Ordinal))
                    return;

                _notificationOperationNumber = value;
                OnPropertyChanged(nameof(NotificationOperationNumber));
            }
        }

        public PelreRioContact From
        {
            get { return _from; }
            private set
            {
                if (Equals(_from, value))
                    return;

                _from = value;
                OnPropertyChanged(nameof(From));
            }
        }

        public NotificationType Type
        {
            get { return _type; }
            private set
            {
                if (_type == value)
                    return;

                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }

        public bool NotificationReaded
        {
            get { return _notificationReaded; }
            private set
            {
                if (_notificationReaded == value)
                    return;

                _notificationReaded = value;
                OnPropertyChanged(nameof(NotificationReaded));
            }
        }

        public bool IsPending
        {
            get { return _isPending; }
            // Unlike the other properties this setter is public, and changing it updates only this
            // view model; the wrapped notification's IsPending is not touched here.
            set
            {
                if (_isPending == value)
                    return;

                _isPending = value;
                OnPropertyChanged(nameof(IsPending));
            }
        }

        public SandboxedCommand OpenNotificationCommand
        {
            get { return _openNotificationCommand; }
            private set
            {
                if (Equals(_openNotificationCommand, value))
                    return;

                _openNotificationCommand = value;
                OnPropertyChanged(nameof(OpenNotificationCommand));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// NotificationReaded is set before the first await so a bound view can update at once. If
        /// UpdateNotificationAsync throws, the popup is never pushed, yet both read flags stay true
        /// in memory.
        /// </summary>
        private async Task OpenNotification()
        {
            NotificationReaded = true;
            _notification.Readed = true;

            await _notificationsRepository.UpdateNotificationAsync(_notification);

            // The popup receives the model itself rather than this view model, so it sees the
            // Readed value already set above.
            await PopupNavigation.Instance.PushAsync(new NotificationDataPopupPage(_notification));
        }

        private void SetData(Notification notification)
        {
            NotificationTitle = notification.Title;
            NotificationMessage = notification.Message;
            NotificationDate = notification.NotificationTime;
            Content = notification.NotificationContent;
            NotificationOperationNumber = notification.OperationNumber;
            NotificationReaded = notification.Readed;
            IsPending = notification.IsPending;
        }

        #endregion

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional invoke reads the delegate once, so a handler removed on another
        /// thread between the check and the call cannot cause a null reference.
        /// </summary>
        protected void OnPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
