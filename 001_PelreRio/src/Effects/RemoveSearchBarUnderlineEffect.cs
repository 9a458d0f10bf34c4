using Xamarin.Forms;

namespace PelreRio.Effects
{
    /// <summary>
    /// Removes the platform underline of a SearchBar. The platform effect, id
    /// "PelreRio.RemoveSearchBarUnderlineEffect", lives in the app heads; without one the view is unchanged.
    /// </summary>
    public class RemoveSearchBarUnderlineEffect : RoutingEffect
    {
        public RemoveSearchBarUnderlineEffect() : base("PelreRio.RemoveSearchBarUnderlineEffect")
        {
        }
    }
}
