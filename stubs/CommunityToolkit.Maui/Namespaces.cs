// Stands in for namespaces of the CommunityToolkit.Maui package (not served here) that the app's files import and use
// nothing from. CommunityToolkit.Maui.Controls is not a namespace of the real toolkit; App.xaml.cs
// imports it all the same.
namespace CommunityToolkit.Maui.Alerts { internal static class NamespacePlaceholder { } }
namespace CommunityToolkit.Maui.Behaviors { internal static class NamespacePlaceholder { } }
namespace CommunityToolkit.Maui.Controls { internal static class NamespacePlaceholder { } }
namespace CommunityToolkit.Maui.Converters { internal static class NamespacePlaceholder { } }
namespace CommunityToolkit.Maui.Extensions { internal static class NamespacePlaceholder { } }
namespace CommunityToolkit.Maui.Core.Extensions { internal static class NamespacePlaceholder { } }
namespace CommunityToolkit.Maui.Core.Primitives { internal static class NamespacePlaceholder { } }
namespace CommunityToolkit.Maui.Core.Views { internal static class NamespacePlaceholder { } }
