/*
 * Backs a pop-up that shows a purchases disclaimer with a check box and a link to the terms.
 * ToogleCheckCommand flips MessageAcepted, which the view can bind to the check box, and
 * OpenTermsAndConditionsCommand opens the terms page in a browser. AceptCommand stores the
 * acceptance in IAppSettings and closes every open pop-up.
 */
using PelreRio.Commands;
using PelreRio.Settings;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelreRio.ViewModels.PopUps
{
    public class PurchasesDisclaimerPopUpViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private readonly IAppSettings _appSettings;
        /// <summary>
        /// Starts unchecked on every new instance. The stored acceptance lives in IAppSettings, not
        /// here.
        /// </summary>
        private bool messageAcepted = false;
        private SandboxedCommand aceptCommand;
        private SandboxedCommand openTermsAndConditionsCommand;
        private Command toogleCheckCommand;

        public bool MessageAcepted
        {
            get => messageAcepted; set
            {
                if (messageAcepted == value)
                {
                    return;
                }
                messageAcepted = value;
                OnPropertyChanged(nameof(MessageAcepted));
                OnPropertyChanged();
            }
        }
        public SandboxedCommand AceptCommand
        {
            get => aceptCommand;
            set
            {
                if (Equals(aceptCommand, value))
                {
                    return;
                }
                aceptCommand = value;
                OnPropertyChanged(nameof(AceptCommand));
            }
        }
        public SandboxedCommand OpenTermsAndConditionsCommand
        {
            get => openTermsAndConditionsCommand;
            set
            {
                if (Equals(openTermsAndConditionsCommand, value))
                {
                    return;
                }
                openTermsAndConditionsCommand = value;
                OnPropertyChanged(nameof(OpenTermsAndConditionsCommand));
            }
        }
        public Command ToogleCheckCommand
        {
            get => toogleCheckCommand;
            set
            {
                if (Equals(toogleCheckCommand, value))
                {
                    return;
                }
                toogleCheckCommand = value;
                OnPropertyChanged(nameof(ToogleCheckCommand));
            }
        }
        public PurchasesDisclaimerPopUpViewModel(IAppSettings appSettings)
        {
            // The lambda reads _appSettings only when the command runs, so the field is already
            // set even though it is assigned after the command is created.
            AceptCommand = new SandboxedCommand(() => Accept());
            _appSettings = appSettings;
            // Each execution inverts the flag, and the setter then raises change events for the
            // new value.
            ToogleCheckCommand = new Command(() => { MessageAcepted = !MessageAcepted; });
            OpenTermsAndConditionsCommand = new SandboxedCommand(OpenTermsAndConditions);
        }

             
        /// <summary>
        /// Writes the flag without reading MessageAcepted, then pops all pop-ups with animation,
        /// which is what the true argument requests.
        /// </summary>
        async System.Threading.Tasks.Task Accept()
        {
            _appSettings.PurchaseDisclamerAcepted = true;
            await PopupNavigation.Instance.PopAllAsync(true);
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName = "")
        {
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        async System.Threading.Tasks.Task OpenTermsAndConditions()
        {
            // SystemPreferred lets the platform open the page in an in-app browser where one is
            // available, instead of switching to the external browser app.
            await Browser.OpenAsync("https://payments.example/terminos-y-condiciones/", BrowserLaunchMode.SystemPreferred);

        }

    }
}
