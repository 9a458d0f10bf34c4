/*
 * Builds the commercial advisor picker for onboarding and records the advisor the user chose. The
 * constructor starts FillComercialAgentList without awaiting it, so the list arrives later. That
 * list starts with a placeholder entry whose code is "0", followed by the advisors from the
 * onboarding service, and the placeholder is preselected. Picking an entry decides whether the
 * code entry is visible. AsignAdvisor goes straight to the success route for the placeholder; for
 * a real advisor it first checks the typed code, sends the assignment, then navigates.
 */
using PelreRio.Commands;
using PelreRio.Extensions;
using PelreRio.Languages;
using PelreRio.Models.OnBoarding;
using PelreRio.Services;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.OnBoarding
{
    internal class ComercialAdvisorPageViewModel : BaseViewModel
    {
        private readonly IOnBoardingService _onBoardingService;
        private readonly IAppSettings _appSettings;
        private readonly Acr.UserDialogs.IUserDialogs _userDialogs;
        /// <summary>
        /// Bound list. FillComercialAgentList replaces the whole collection rather than clearing
        /// and refilling the old one.
        /// </summary>
        private ObservableCollection<PelreRio.Models.OnBoarding.ComercialAdvisors> _comercialAdvisorsList;
        private PelreRio.Models.OnBoarding.ComercialAdvisors _selectedComercialAdvisor;
        private string _code;
        private bool _showCodeEntry;

        public ObservableCollection<PelreRio.Models.OnBoarding.ComercialAdvisors> ComercialAdvisorsList
        {
            get => _comercialAdvisorsList;
            set
            {
                if (Equals(ComercialAdvisorsList, value))
                {
                    return;
                }

                _comercialAdvisorsList = value;
                OnPropertyChanged(nameof(ComercialAdvisorsList));
            }
        }

        public ComercialAdvisorPageViewModel(
            ILoggerService loggerService,
            IOnBoardingService onBoardingService,
            IAppSettings appSettings,
            Acr.UserDialogs.IUserDialogs userDialogs) : base(loggerService)
        {
            _onBoardingService = onBoardingService;
            _appSettings = appSettings;
            _userDialogs = userDialogs;

            AsignAdvisorCommand = new SandboxedCommand(AsignAdvisor);

            // Not awaited, so the constructor returns while the service call is still running.
            // Failures are caught and reported inside FillComercialAgentList itself.
            FillComercialAgentList();
        }

        private SandboxedCommand _asignAdvisorCommand;
        public SandboxedCommand AsignAdvisorCommand
        {
            get => _asignAdvisorCommand;
            set
            {
                if (Equals(_asignAdvisorCommand, value))
                {
                    return;
                }

                _asignAdvisorCommand = value;
                OnPropertyChanged(nameof(AsignAdvisorCommand));
            }
        }

        public PelreRio.Models.OnBoarding.ComercialAdvisors SelectedComercialAdvisor
        {
            get => _selectedComercialAdvisor;
            set
            {
                if (Equals(_selectedComercialAdvisor, value))
                    return;

                _selectedComercialAdvisor = value;
                OnPropertyChanged(nameof(SelectedComercialAdvisor));

                // The placeholder, with code "0", hides the code entry. Any real advisor shows it.
                ShowCodeEntry = SelectedComercialAdvisor.Code != "0";

                OnPropertyChanged("");
            }
        }

        public string Code
        {
            get => _code;
            set
            {
                if (string.Equals(_code, value, StringComparison.Ordinal))
                    return;

                _code = value;
                OnPropertyChanged(nameof(Code));

                OnPropertyChanged("");
            }
        }

        public bool ShowCodeEntry
        {
            get => _showCodeEntry;
            set
            {
                if (_showCodeEntry == value)
                    return;

                _showCodeEntry = value;
                OnPropertyChanged(nameof(ShowCodeEntry));

                OnPropertyChanged("");
            }
        }

        /// <summary>
        /// When nothing is selected or the placeholder is chosen, the service is never called and
        /// the user simply moves on to the success page.
        /// </summary>
        private async Task AsignAdvisor()
        {
            if (SelectedComercialAdvisor == null || SelectedComercialAdvisor.Code == "0")
            {
                await Shell.Current.GoToAsync("/onboarding_success");
                return;
            }

            // The string comparison is ordinal and case-sensitive. An advisor code "A12" with a
            // typed "a12", or with nothing typed (Code is null), shows the error and leaves the
            // page unchanged.
            if (SelectedComercialAdvisor.Code != Code)
            {
                await _dialogService.ShowErrorDialogAsync(AppResources.Attention, "El codigo no corresponde con el asesor seleccionado");
                return;
            }

            _userDialogs.ShowLoading();

            // The request pairs the stored user id with the selected advisor's Id and repeats the
            // code the user typed.
            var assign = new AssignComercialAdvisorDto
            {
                userId = _appSettings.UserId,
                commercialAdvisorId = SelectedComercialAdvisor.Id,
                code = Code
            };

            // The loading overlay is hidden once this call ends, whether or not it throws. If the
            // call throws, no navigation happens.
            try
            {
                await _onBoardingService.AssignComercialAdvisor(assign);
            }
            finally
            {
                _userDialogs.HideLoading();
            }

            await Shell.Current.GoToAsync("/onboarding_success");
        }

        /// <summary>
        /// Declared async void, so the constructor cannot await it or see its exceptions. Every
        /// exception is caught here: the overlay is hidden and the exception message is shown in an
        /// error dialog.
        /// </summary>
        private async void FillComercialAgentList()
        {
            try
            {
                _userDialogs.ShowLoading();

                var list =  await _onBoardingService.GetComercialAdvisors();

                // The placeholder is added first, so it always sits at index 0, ahead of any
                // fetched advisor.
                ComercialAdvisorsList = new ObservableCollection<PelreRio.Models.OnBoarding.ComercialAdvisors>
                {
                    new PelreRio.Models.OnBoarding.ComercialAdvisors
                    {
                        Code = "0",
                        Name = AppResources.IdidNotReciveHelpFromAbusinesAdvisor,
                        LastName = ""
                    }
                };

                // Appends the fetched advisors after the placeholder.
                ComercialAdvisorsList.AddRange(list);

                // Assigning through the setter also sets ShowCodeEntry, which is false here
                // because the placeholder's code is "0".
                SelectedComercialAdvisor = ComercialAdvisorsList[0];
                _userDialogs.HideLoading();
            }
            catch (Exception ex)
            {
                _userDialogs.HideLoading();
                await _dialogService.ShowErrorDialogAsync(AppResources.Attention, ex.Message);
            }
        }
    }
}
