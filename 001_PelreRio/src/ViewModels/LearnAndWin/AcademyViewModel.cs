using PelreRio.Services.Logger;

namespace PelreRio.ViewModels.LearnAndWin
{
    /// <summary>
    /// View model of AcademyPage, which binds nothing of its own.
    /// </summary>
    public class AcademyViewModel : BaseViewModel
    {
        public AcademyViewModel(ILoggerService loggerService) : base(loggerService)
        {
        }
    }
}
