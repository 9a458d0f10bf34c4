using Xamarin.Forms;

namespace PelreRio.Effects
{
    /// <summary>
    /// Moves a SearchBar's search icon to its right end. The platform effect, id
    /// "PelreRio.PlaceSearchBarIconToRightEffect", lives in the app heads; without one the view is unchanged.
    /// </summary>
    public class PlaceSearchBarIconToRightEffect : RoutingEffect
    {
        public PlaceSearchBarIconToRightEffect() : base("PelreRio.PlaceSearchBarIconToRightEffect")
        {
        }
    }
}
