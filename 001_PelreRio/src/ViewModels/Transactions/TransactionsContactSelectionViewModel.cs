/*
 * Loads the phone's contacts and the recently used ones for picking the recipient of a
 * transaction, then acts on the chosen contact. InitializeAsync posts GetContacts to the main
 * thread. GetContacts checks the contacts permission, fills RecentContacts at once and fetches
 * device contacts on a separate thread. ContactSelectedCommand runs ContactSelected through the
 * base Execute and reports it can run only while IsBusy is false. ContactSelected asks
 * IContactsService about the contact. One with onboarding approved is added to the recents and
 * passed to the amount page, and any other leads to an offer to share an app invitation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using PelreRio.Commands;
using PelreRio.Helpers;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using PelreRio.Utilities;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.Transactions
{
    public class TransactionsContactSelectionViewModel : BaseViewModel
    {
        private ObservableCollection<PelreRioContact> contacts = new ObservableCollection<PelreRioContact>();
        private ObservableCollection<PelreRioContact> recentContacts = new ObservableCollection<PelreRioContact>();
        private PelreRioContact selectedContact;
        /// <summary>
        /// Height for the recent-contacts list, set to 230 once recents exist.
        /// </summary>
        private int recentContactsCollectionHeight;

        private readonly IContactsService _contactsService;
        private readonly IContactsHelper _contactsHelper;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;
        private List<PelreRioContact> _pelreRioUsers = new List<PelreRioContact>();
        private bool hasRecentContacts;
        private SandboxedCommand contactSelectedCommand;

        public TransactionsContactSelectionViewModel(ILoggerService loggerService,
            IContactsService contactsService,
            IContactsHelper contactsHelper,
            IAppSettings appSettings, IUserDialogs userDialogs)
        : base(loggerService)
        {
            _contactsService = contactsService;
            _contactsHelper = contactsHelper;
            _appSettings = appSettings;
            _userDialogs = userDialogs;

            ContactSelectedCommand = new SandboxedCommand(async () =>
            {
                await Execute(ContactSelected);
            }, () => IsBusy == false);
        }
        /// <summary>
        /// Returns a completed task at once because the contact load is only queued on the main
        /// thread. Awaiting InitializeAsync therefore does not wait for the contacts to arrive.
        /// </summary>
        protected override Task InitializeAsync()
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await GetContacts();
            });
            return Task.CompletedTask;
        }

        public ObservableCollection<PelreRioContact> Contacts
        {
            get { return contacts; }
            private set
            {
                // ObservableCollection compares by reference here, so a new collection holding the
                // same items still replaces the old one and raises a notification.
                if (Equals(Contacts, value))
                {
                    return;
                }
                contacts = value;
                OnPropertyChanged(nameof(Contacts));
            }
        }

        public ObservableCollection<PelreRioContact> RecentContacts
        {
            get => recentContacts;
            private set
            {
                if (Equals(RecentContacts, value))
                {
                    return;
                }
                recentContacts = value;
                OnPropertyChanged(nameof(RecentContacts));
            }
        }

        public PelreRioContact SelectedContact
        {
            get => selectedContact;
            set
            {
                if (Equals(selectedContact, value))
                {
                    return;
                }
                selectedContact = value;
                OnPropertyChanged(nameof(SelectedContact));
            }
        }

        public int RecentContactsCollectionHeight
        {
            get => recentContactsCollectionHeight;
            private set
            {
                if (recentContactsCollectionHeight == value)
                {
                    return;
                }
                recentContactsCollectionHeight = value;
                OnPropertyChanged(nameof(RecentContactsCollectionHeight));
            }
        }

        public bool HasRecentContacts
        {
            get => hasRecentContacts;
            set
            {
                if (hasRecentContacts == value)
                {
                    return;
                }
                hasRecentContacts = value;
                OnPropertyChanged(nameof(HasRecentContacts));
            }
        }

        public SandboxedCommand ContactSelectedCommand
        {
            get => contactSelectedCommand;
            private set
            {
                if (Equals(contactSelectedCommand, value))
                {
                    return;
                }
                contactSelectedCommand = value;
                OnPropertyChanged(nameof(ContactSelectedCommand));
            }
        }

        async Task GetContacts()
        {
            _userDialogs.ShowLoading();
            await Task.Delay(200);
            _pelreRioUsers.Clear();
            // Only Denied stops the load, and any other status goes on to read recents and device
            // contacts. On Denied the alert is awaited before the loading dialog is hidden, and
            // both lists keep their earlier content.
            if (await PermissionsManager.CheckAndRequestContactsPermission() == PermissionStatus.Denied)
            {
                await _userDialogs.AlertAsync(AppResources.ToDisplayYourContactsYouMustAllowAccessToPelreRioInSettings, AppResources.ContactsAgenda, AppResources.Accept);
                _userDialogs.HideLoading();
                return;
            }

            // Recent contacts come from IContactsHelper synchronously, so they are in place before
            // the device list arrives.
            RecentContacts = new ObservableCollection<PelreRioContact>(_contactsHelper.GetRecentContacts());

            // Count is at least 1 inside this branch, so the height is 230. With no recents, the
            // height and HasRecentContacts keep their previous values.
            if (RecentContacts.Count>0)
            {
                RecentContactsCollectionHeight = RecentContacts.Count == 0 ? 40 : 230;
                HasRecentContacts = true;
            }

            // Device contacts are fetched on a separate thread. The continuation, posted to the main
            // thread, replaces Contacts and hides the loading dialog, so the dialog stays up until
            // this list arrives. A faulted fetch leaves Contacts as it was.
            new System.Threading.Thread(async () =>
            {
                await _contactsHelper.GetLocalContactsAsync().ContinueWith(x => MainThread.BeginInvokeOnMainThread(() =>
                {

                    if (x.Status == TaskStatus.RanToCompletion)
                        Contacts = new ObservableCollection<PelreRioContact>(x.Result);
                    _userDialogs.HideLoading();
                }));
            }) .Start();
           

        }
        /// <summary>
        /// With no SelectedContact nothing happens beyond showing the loading dialog, then hiding
        /// it and resetting IsFromOverlay in the finally block.
        /// </summary>
        private async Task ContactSelected()
        {
            _userDialogs.ShowLoading();
            // IsFromOverlay stays true for the selection flow and is reset when this method ends,
            // however it ends.
            _appSettings.IsFromOverlay = true;
            try
            {
                if (SelectedContact != null)
                {
                    // The service result replaces the selection, so HasOnboardingApproved and the
                    // serialized data come from the service's answer rather than from the local
                    // contact.
                    SelectedContact = await _contactsService.CheckContactsAsync(SelectedContact);
                    if (SelectedContact.HasOnboardingApproved)
                    {

                        // Only onboarded contacts are recorded as recent, and this happens before
                        // navigating.
                        _contactsHelper.AddContactoTotRecentContacts(SelectedContact);
                        _userDialogs.HideLoading();
                        // The contact is sent to the amount route as JSON in the query string.
                        // EscapeDataString encodes quotes, braces, colons and & so the JSON stays
                        // one parameter, for example {"a":1} becomes %7B%22a%22%3A1%7D.
                        await Shell.Current.GoToAsync("/transaction_amount?contact=" + Uri.EscapeDataString(JsonConvert.SerializeObject(SelectedContact)));
                        _userDialogs.HideLoading();
                    }
                    else
                    {
                        _userDialogs.HideLoading();
                        var confirmConfig = new ConfirmConfig()
                        .SetMessage(AppResources.TheContactYouAreLookingForIsNotAPelreRioerDoYouWantTo_)
                        .SetTitle(AppResources.SendInvitation)
                        .SetOkText(AppResources.Send)
                        .SetCancelText(AppResources.Cancel);
                        // Declining clears the selection and returns early, and the finally block
                        // still hides the dialog and resets IsFromOverlay.
                        if (!await _userDialogs.ConfirmAsync(confirmConfig))
                        {
                            SelectedContact = null;
                            return;
                        }

                        // Opens the platform share sheet with the invitation text, and the method
                        // continues once the request returns.
                        await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
                        {
                            Title = AppResources.DownloadThePelreRioApp,
                            Text = AppResources.Invitation_Description
                        });
                    }
                    _userDialogs.HideLoading();
                    // Clearing the selection makes a later pick of the same contact differ from
                    // the stored value, so the setter notifies again.
                    SelectedContact = null;
                }
            }
            finally
            {
                _userDialogs.HideLoading();
                _appSettings.IsFromOverlay = false;
            }
            await Task.CompletedTask;
        }
    }
}
