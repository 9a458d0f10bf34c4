/*
 * Drives a contact picker for asking money: it loads recent contacts at once and the full device
 * contact list in the background, unless contacts permission is denied, and then reacts to a
 * tapped contact. Selecting a contact asks the contacts service about it. An approved contact is
 * added to recents and passed as escaped JSON to the amount screen, while any other contact leads
 * to an offer to share an invitation. A loading dialog covers both flows, and the IsFromOverlay
 * app setting is raised only while a selection is being handled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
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
    public class TransactionsAskContactSelectionViewModel : BaseViewModel
    {

        
        #region Attributes

        private readonly IContactsService _contactsService;
        private readonly IContactsHelper _contactsHelper;
        private readonly IAppSettings _appSettings;
        private readonly IUserDialogs _userDialogs;

        private List<PelreRioContact> _pelreRioUsers = new List<PelreRioContact>();

        private ObservableCollection<PelreRioContact> _contacts = new ObservableCollection<PelreRioContact>();
        private ObservableCollection<PelreRioContact> _recentContacts = new ObservableCollection<PelreRioContact>();
        private PelreRioContact _selectedContact;
        private int _recentContactsCollectionHeight;
        private bool _hasRecentContacts;
        private SandboxedCommand _contactSelectedCommand;


        #endregion

        #region Constructor

        public TransactionsAskContactSelectionViewModel(
            ILoggerService loggerService, 
            IContactsService contactsService, 
            IContactsHelper contactsHelper, 
            IAppSettings appSettings,
            IUserDialogs userDialogs) : base(loggerService)
        {
            _contactsService = contactsService;
            _contactsHelper = contactsHelper;
            _appSettings = appSettings;
            _userDialogs = userDialogs;

            // The command goes through the base Execute helper and reports itself unavailable
            // while IsBusy is true, so a second tap during a running selection is refused.
            ContactSelectedCommand = new SandboxedCommand(
                async () => { await Execute(ContactSelected); },
                () => { return !IsBusy; });
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Returns a finished task at once and only queues the contact load on the main thread, so
        /// callers awaiting initialization do not wait for contacts to appear.
        /// </summary>
        protected override Task InitializeAsync()
        {
            
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await GetContacts();
            });

            return Task.CompletedTask;
        }

        #endregion

        #region Properties


        public ObservableCollection<PelreRioContact> Contacts
        {
            get => _contacts;
            private set
            {
                if (Equals(Contacts, value))
                    return;

                _contacts = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<PelreRioContact> RecentContacts
        {
            get => _recentContacts;
            private set
            {
                if (Equals(RecentContacts, value))
                    return;

                _recentContacts = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read by ContactSelected, which resets it to null when it finishes; without that reset,
        /// the equality check here would ignore a second tap on the same contact.
        /// </summary>
        public PelreRioContact SelectedContact
        {
            get => _selectedContact;
            set
            {
                if (Equals(_selectedContact, value))
                    return;

                _selectedContact = value;
                OnPropertyChanged();
            }
        } 

        public int RecentContactsCollectionHeight
        {
            get => _recentContactsCollectionHeight;
            private set
            {
                if (_recentContactsCollectionHeight == value)
                    return;

                _recentContactsCollectionHeight = value;
                OnPropertyChanged();
            }
        }

        public bool HasRecentContacts
        {
            get => _hasRecentContacts;
            set
            {
                if (_hasRecentContacts == value)
                    return;

                _hasRecentContacts = value;
                OnPropertyChanged();
            }
        }

        public SandboxedCommand ContactSelectedCommand
        {
            get => _contactSelectedCommand;
            private set
            {
                if (Equals(_contactSelectedCommand, value))
                    return;

                _contactSelectedCommand = value;
                OnPropertyChanged();
            }
        }





        #endregion

        #region Methods

        private async Task GetContacts()
        {
            // The loading dialog shown here is hidden either on the denied path below or once the
            // background contact read has finished.
            _userDialogs.ShowLoading();

            await Task.Delay(200);

            _pelreRioUsers.Clear();

            var status = await PermissionsManager.CheckAndRequestContactsPermission();

            // Only an explicit Denied status stops the load; any other status returned by the
            // permission check lets it continue.
            if (status == PermissionStatus.Denied)
            {
                await _userDialogs.AlertAsync(AppResources.ToDisplayYourContactsYouMustAllowAccessToPelreRioInSettings, AppResources.ContactsAgenda, AppResources.Accept);
                _userDialogs.HideLoading();

                return;
            } 


            RecentContacts = new ObservableCollection<PelreRioContact>(_contactsHelper.GetRecentContacts());

            // With no recent contacts, neither the height nor HasRecentContacts is touched, so
            // they keep their earlier values (0 and false on a fresh instance). Inside this branch
            // the count is positive, so the height resolves to 230.
            if (RecentContacts.Count > 0)
            {
                RecentContactsCollectionHeight = RecentContacts.Count == 0 ? 40 : 230;
                HasRecentContacts = true;
            }

            // The full contact list is read on a separate thread and assigned on the main thread;
            // the loading dialog stays up until that list has been assigned.
            new Thread(async () =>
            {
                // ContinueWith runs whatever the outcome: a faulted or cancelled read leaves
                // Contacts as it was, but the loading dialog is still hidden so the screen is not
                // left blocked.
                await _contactsHelper.GetLocalContactsAsync().ContinueWith(x => MainThread.BeginInvokeOnMainThread(() =>
                {
                    if (x.Status == TaskStatus.RanToCompletion)
                        Contacts = new ObservableCollection<PelreRioContact>(x.Result);
                    _userDialogs.HideLoading();
                }));


            }).Start();
           

        }


        /// <summary>
        /// Runs for ContactSelectedCommand; with no SelectedContact it only shows and then hides
        /// the loading dialog while toggling IsFromOverlay.
        /// </summary>
        private async Task ContactSelected()
        {
            _userDialogs.ShowLoading();
            _appSettings.IsFromOverlay = true;

            try
            {
                if (SelectedContact != null)
                {
                    // The checked result replaces the selection, so HasOnboardingApproved below
                    // reflects the service's answer rather than the local contact data.
                    SelectedContact = await _contactsService.CheckContactsAsync(SelectedContact);

                    if (SelectedContact.HasOnboardingApproved)
                    {
                        _contactsHelper.AddContactoTotRecentContacts(SelectedContact);

                        _userDialogs.HideLoading();
                        // The whole contact travels in the route as JSON, escaped with
                        // Uri.EscapeDataString so that characters such as & or ? in names cannot
                        // break the query string.
                        await Shell.Current.GoToAsync($"/transaction_ask_amount?contact={Uri.EscapeDataString(JsonConvert.SerializeObject(SelectedContact))}");
                        _userDialogs.HideLoading();
                    }


                    else
                    {
                        _userDialogs.HideLoading();

                        var ret = new ConfirmConfig()
                            .SetMessage(AppResources.TheContactYouAreLookingForIsNotAPelreRioerDoYouWantTo_)
                            .SetTitle(AppResources.SendInvitation).SetOkText(AppResources.Send).SetCancelText(AppResources.Cancel);


                        var response = await _userDialogs.ConfirmAsync(ret);

                        // Declining clears the selection and returns early; the finally block
                        // still hides the dialog and resets IsFromOverlay.
                        if (response == false)
                        {
                            SelectedContact = null;
                            return;
                        }

                        await Share.RequestAsync(new ShareTextRequest
                        {
                            Title = AppResources.DownloadThePelreRioApp,
                            Text = AppResources.Invitation_Description
                        });

                    }
                

                    _userDialogs.HideLoading();
                    // Clearing the selection lets the same contact be chosen again, since the
                    // setter ignores an assignment equal to the current value.
                    SelectedContact = null;

                }


            }
            finally
            {
                // Runs on every exit, including exceptions from the service, navigation or share
                // calls, so neither the loading dialog nor IsFromOverlay stays set.
                _userDialogs.HideLoading();
                _appSettings.IsFromOverlay = false;
            }
            await Task.CompletedTask;

        }



        #endregion



    }
}
