// Stands in for MahApps.Metro's TransitioningContentControl: shows its content, without a transition.
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    public class TransitioningContentControl : ContentControl
    {
    }
}
