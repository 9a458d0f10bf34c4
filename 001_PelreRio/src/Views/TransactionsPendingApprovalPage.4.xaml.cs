using PelreRio.ViewModels;
using Xamarin.Forms;

namespace PelreRio.Views
{
    public partial class TransactionsPendingApprovalPage : BasePage
    {
        /// <summary>
        /// Bindings in the XAML resolve against the DataContext supplied by the caller.
        /// </summary>
        public TransactionsPendingApprovalPage() => InitializeComponent();
    }
}
