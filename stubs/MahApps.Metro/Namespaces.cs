// Stands in for MahApps.Metro: the parts import the namespaces MahApps.Metro and
// MahApps.Metro.Controls.Dialogs without naming a type from them, so each holds only a marker.
namespace MahApps.Metro
{
    internal static class NamespaceMarker
    {
    }
}

namespace MahApps.Metro.Controls.Dialogs
{
    internal static class NamespaceMarker
    {
    }
}
