using PelreRio.Enums;
using PelreRio.Languages;
using PelreRio.Models;
using PelreRio.Services;
using PelreRio.Views.PopUps;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static PelreRio.Services.MovementService;

namespace PelreRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    /// <summary>
    /// Página que muestra los movimientos pendientes por aprobación
    /// </summary>
    public partial class TransactionsPendingApprovalPage : BasePage
    {

    }
}
