/*
 * Shows the profile screen: the constructor loads the layout, binds a ProfileViewModel built from
 * the page's logger and resolved settings, and sets its title, while two tap handlers switch the
 * phone and address fields between editable and locked.
 */
using PelreRio.ViewModels;
using PelreRio.Settings;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelreRio.Components;

namespace PelreRio.Views
{
    public partial class ProfilePage : BasePage
    {
        public ProfilePage()
        {
            // Must run first, since it creates the named XAML elements such as phoneNumber and
            // address.
            InitializeComponent();

            var viewModel = new ProfileViewModel(LoggerService, TypeLocator.Resolve<IAppSettings>());

            BindingContext = viewModel;
            viewModel.Title = "ProfilePage";
        }

        void EditPhoneNumberTapped(object sender, EventArgs e)
        {
            // Each tap flips the state, so one tap unlocks the field and the next locks it again.
            phoneNumber.IsEnabled = !phoneNumber.IsEnabled;
        }

        void EditAddressTapped(object sender, EventArgs e)
        {
            address.IsEnabled = !address.IsEnabled;
        }
    }
}
