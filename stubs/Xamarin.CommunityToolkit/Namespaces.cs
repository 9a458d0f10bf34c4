// Stand-in for Xamarin.CommunityToolkit's XAML namespace (http://xamarin.com/schemas/2020/toolkit) and
// for the two namespaces the app only names in usings (ObjectModel, Extensions), which must exist.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Converters")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Behaviors")]

namespace Xamarin.CommunityToolkit.ObjectModel
{
    /// <summary>
    /// Keeps the namespace in the assembly: the app names it in usings and uses nothing from it.
    /// </summary>
    public static class ObjectModelNamespace
    {
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    /// <summary>
    /// Keeps the namespace in the assembly: the app names it in usings and uses nothing from it.
    /// </summary>
    public static class ExtensionsNamespace
    {
    }
}
