/*
 * Xamarin Forms page that builds an email confirmation view model from located services, binds to
 * it, and passes the "userEmail" query parameter straight into it; hardware back navigation is
 * blocked.
 */
using PelreRio.Extensions;
using PelreRio.Services;
using PelreRio.Settings;
using PelreRio.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    [QueryProperty("UserEmail", "userEmail")]
    public partial class EmailConfirmationPage : BasePage
    {
        #region Props

        /// <summary>
        /// Created once in the constructor; the UserEmail setter writes through it, so it must
        /// exist before query properties are applied.
        /// </summary>
        private readonly EmailConfirmationViewModel _vm;

        /// <summary>
        /// A <see cref="String"/> indicating the user email. Mapped from the query parameters.
        /// </summary>
        public String UserEmail { set => _vm.Email = value; }

        #endregion

        #region Constructors

        public EmailConfirmationPage()
        {
            InitializeComponent();

            _vm = new EmailConfirmationViewModel(
                LoggerService,
                TypeLocator.Resolve<IAuthenticationService>(),
                TypeLocator.Resolve<IAppSettings>(),
                TypeLocator.Resolve<Acr.UserDialogs.IUserDialogs>()
                );

            // XAML bindings resolve against the view model from here on.
            BindingContext = _vm;
            _vm.Title = nameof(EmailConfirmationPage);
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Disables the back button navigation.
        /// </summary>
        /// <returns>True</returns>
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the page is not popped.
            return true; // Prevents back button functionality
        }

        #endregion
    }
}
