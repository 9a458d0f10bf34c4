/*
 * Loads the current user's notifications for a list screen, taking them from the notifications
 * service when the device has internet or local network access and from the local repository
 * otherwise. InitializeAsync reads connectivity once and sorts the result newest first. While
 * online it writes each fetched notification to the repository, so the offline path has data
 * later. It wraps each notification in an item view model bound through Notifications, with a
 * loading dialog covering the whole load, and GoBackCommand pops one Shell level.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Models;
using PelreRio.Repositories;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    public class NotificationsViewModel : BaseViewModel
    {
        private readonly INotificationsService _notificationsService;
        private readonly INotificationsRepository _notificationsRepository;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;

        public NotificationsViewModel(
            ILoggerService loggerService,
            INotificationsService notificationsService,
            INotificationsRepository notificationsRepository,
            IAppSettings appSettings,
            IUserDialogs userDialogs) : base(loggerService)
        {
            _notificationsService = notificationsService;
            _notificationsRepository = notificationsRepository;
            _appSettings = appSettings;
            _userDialogs = userDialogs;

            GoBackCommand = new SandboxedCommand(GoBack);
        }

        protected override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            _userDialogs.ShowLoading();

            try
            {
            var notifications = new List<Notification>();

            // Read once so that the fetch source and the persist decision below always agree, even
            // if connectivity changes during the loop.
            var currentConnectivityStatus = Connectivity.NetworkAccess;

            if (currentConnectivityStatus == NetworkAccess.Internet || currentConnectivityStatus == NetworkAccess.Local)
            {
                notifications = await _notificationsService.GetUserNotificationsAsync(_appSettings.UserId);
            }
            else
            {
                notifications = await _notificationsRepository.GetAllNotificationsAsync();
            }

            // Sorting by NotificationTime descending puts the newest first: times 10:00, 12:00 and
            // 11:00 become 12:00, 11:00, 10:00. This applies to online and cached results alike.
            notifications = notifications.OrderByDescending(n => n.NotificationTime).ToList();

            foreach (var notification in notifications)
            {
                if (currentConnectivityStatus == NetworkAccess.Internet || currentConnectivityStatus == NetworkAccess.Local)
                {
                    // Each notification is persisted and awaited before it is added to the list,
                    // so if a persist throws, the loop stops with only the earlier items added.
                    await _notificationsRepository.PersistNotificationAsync(notification);
                }

                Notifications.Add(new NotificationItemViewModel(notification, _notificationsRepository));
            }

            }
            finally
            {
            // Runs even if a fetch or persist throws, so the loading dialog is always hidden.
            _userDialogs.HideLoading();
            }
        }

        private ObservableCollection<NotificationItemViewModel> _notifications = new ObservableCollection<NotificationItemViewModel>();
        public ObservableCollection<NotificationItemViewModel> Notifications
        {
            get
            {
                return _notifications;
            }
            private set
            {
                if (Equals(Notifications, value))
                {
                    return;
                }
                _notifications = value;
                OnPropertyChanged();
            }
        }

        private SandboxedCommand _goBackCommand;
        public SandboxedCommand GoBackCommand
        {
            get
            {
                return _goBackCommand;
            }
            private set
            {
                if (Equals(_goBackCommand, value))
                {
                    return;
                }
                _goBackCommand = value;
                OnPropertyChanged();
            }
        }

        private async Task GoBack()
        {
            // The ".." route goes back one level in the Shell navigation stack.
            await Shell.Current.GoToAsync("..");
        }
    }
}
