using System.ComponentModel;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;

namespace PelreRio.Views
{
    public partial class CashInCardAmountPage : BasePage
    {
        /// <summary>
        /// Loads the page's XAML at runtime, then binds named elements to fields.
        /// </summary>
        private void __InitComponentRuntime()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(CashInCardAmountPage));
            // Must run after LoadFromXaml, or the element does not exist yet.
            entryAmount = this.FindByName<Editor>("entryAmount");
        }
    }
}
