using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using FreshMvvm;
using PelreRio.Commands;
using PelreRio.Sandbox;
using PelreRio.Services.Dialogs;
using PelreRio.Services.Logger;
using PelreRio.Settings;
using Xamarin.Forms;

namespace PelreRio.ViewModels
{
    /// <summary>
    /// Base of every view model. InitializeAsync runs once, on the main thread right after the
    /// view model and its page are built, through the service sandbox.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        protected IDialogService _dialogService;

        private string _title;
        private bool _isBusy;
        private NotifyTask _loadTask;

        protected BaseViewModel(ILoggerService loggerService)
        {
            _dialogService = FreshIOC.Container.Resolve<IDialogService>();
            OpenCloseDrawerCommand = new SandboxedCommand(OpenCloseDrawer);

            Device.BeginInvokeOnMainThread(() => SandboxedNotifyTask.Create(InitializeAsync));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public NotifyTask LoadTask
        {
            get => _loadTask;
            set => SetProperty(ref _loadTask, value);
        }

        public SandboxedCommand OpenCloseDrawerCommand { get; }

        protected virtual Task InitializeAsync() => Task.CompletedTask;

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }

        /// <summary>
        /// True when the identity verification was approved, by the team or by the validation
        /// provider.
        /// </summary>
        protected bool IsOBApprobed(string onBoardingStatus)
        {
            return onBoardingStatus == OnBordingStatus.Passed.ToString() ||
                   onBoardingStatus == OnBordingStatus.MetamapApproved.ToString();
        }

        /// <summary>
        /// Runs the action while IsBusy is set, so commands guarded by !IsBusy don't run twice.
        /// </summary>
        protected async Task Execute(Func<Task> action)
        {
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                await action();
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private Task OpenCloseDrawer()
        {
            Shell.Current.FlyoutIsPresented = !Shell.Current.FlyoutIsPresented;
            return Task.CompletedTask;
        }
    }
}
