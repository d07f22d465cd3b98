// Stands in for MahApps.Metro's WindowCommands: the items control that holds a window's title-bar buttons.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class WindowCommands : ItemsControl
    {
    }
}
