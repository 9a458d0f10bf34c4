// Stand-in for Xamarin.CommunityToolkit's IconTintColorEffect and CornerRadiusEffect: the attached
// properties are kept on the element; no platform effect draws them.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class IconTintColorEffect
    {
        /// <summary>
        /// Setting it adds nothing to the element's Effects here; the toolkit's version attaches
        /// its routing effect when the value changes.
        /// </summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(IconTintColorEffect), Color.Default);

        public static Color GetTintColor(BindableObject element) => (Color)element.GetValue(TintColorProperty);

        public static void SetTintColor(BindableObject element, Color value) => element.SetValue(TintColorProperty, value);
    }

    public static class CornerRadiusEffect
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(CornerRadius), typeof(CornerRadiusEffect), default(CornerRadius));

        public static CornerRadius GetCornerRadius(BindableObject element) => (CornerRadius)element.GetValue(CornerRadiusProperty);

        public static void SetCornerRadius(BindableObject element, CornerRadius value) => element.SetValue(CornerRadiusProperty, value);
    }
}
