// Stand-in for FFImageLoading's CircleTransformation: it names the change (crop to a circle) that a
// CachedImage lists in Transformations; no image is changed.
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public class CircleTransformation : ITransformation
    {
        public string Key => "CircleTransformation";
    }
}
