using Xamarin.Forms.Xaml;

namespace PelreRio.Views
{
    public partial class TransactionsPendingApprovalPage : BasePage
    {
    	private void __InitComponentRuntime ()
    	{
    		// Builds this page's layout at runtime from the XAML tied to its type.
    		Extensions.LoadFromXaml (this, typeof (TransactionsPendingApprovalPage));
    	}

    	private sealed partial class BindingScope
    	{
    		internal object[] parentValues;
    		internal TransactionsPendingApprovalPage root;
    	}
    }
}
