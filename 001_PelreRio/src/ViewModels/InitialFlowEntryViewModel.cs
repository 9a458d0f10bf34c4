using PelreRio.Services.Logger;

namespace PelreRio.ViewModels
{
    /// <summary>
    /// View model of InitialFlowEntryPage, which binds nothing of its own.
    /// </summary>
    public class InitialFlowEntryViewModel : BaseViewModel
    {
        public InitialFlowEntryViewModel(ILoggerService loggerService) : base(loggerService)
        {
        }
    }
}
