// Stand-in for Revit's API: namespaces that the add-in imports with a using directive but takes no type from.
// A namespace exists only with a type in it; these markers are internal, so they add nothing to the API.
namespace Autodesk.Revit.UI.Events
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.Revit.NotificationSystem
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.Revit.Utility
{
    internal static class NamespaceMarker { }
}
