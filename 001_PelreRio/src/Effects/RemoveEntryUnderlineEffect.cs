using Xamarin.Forms;

namespace PelreRio.Effects
{
    /// <summary>
    /// Removes the platform underline of an Entry. The platform effect, id
    /// "PelreRio.RemoveEntryUnderlineEffect", lives in the app heads; without one the view is unchanged.
    /// </summary>
    public class RemoveEntryUnderlineEffect : RoutingEffect
    {
        public RemoveEntryUnderlineEffect() : base("PelreRio.RemoveEntryUnderlineEffect")
        {
        }
    }
}
