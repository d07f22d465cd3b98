// Stand-in for the visual tree helpers of gong-wpf-dragdrop (GongSolutions.Wpf.DragDrop.Utilities):
// only GetVisualAncestor, which DrameNix's popup behaviours call.
using System.Windows;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The nearest visual parent of type T, or null when there is none.
        /// </summary>
        public static T GetVisualAncestor<T>(this DependencyObject d) where T : class
        {
            var item = VisualTreeHelper.GetParent(d);

            while (item != null)
            {
                if (item is T itemAsT)
                {
                    return itemAsT;
                }

                item = VisualTreeHelper.GetParent(item);
            }

            return null;
        }
    }
}
