using PelreRio.Services.Logger;

namespace PelreRio.ViewModels.Account
{
    /// <summary>
    /// View model of ActivateAccountPage, which binds nothing of its own.
    /// </summary>
    public class OnBoardingActivateAccountViewModel : BaseViewModel
    {
        public OnBoardingActivateAccountViewModel(ILoggerService loggerService) : base(loggerService)
        {
        }
    }
}
