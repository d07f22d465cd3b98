// Stands in for MahApps.Metro's CloseSource: C9MessageDialog (010) names CloseSource.Escape from this namespace.
namespace MahApps.Metro.Controls
{
    public enum CloseSource
    {
        Escape
    }
}
