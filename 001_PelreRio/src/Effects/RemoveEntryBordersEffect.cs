using Xamarin.Forms;

namespace PelreRio.Effects
{
    /// <summary>
    /// Removes the platform border of an Entry. The platform effect, id
    /// "PelreRio.RemoveEntryBordersEffect", lives in the app heads; without one the view is unchanged.
    /// </summary>
    public class RemoveEntryBordersEffect : RoutingEffect
    {
        public RemoveEntryBordersEffect() : base("PelreRio.RemoveEntryBordersEffect")
        {
        }
    }
}
