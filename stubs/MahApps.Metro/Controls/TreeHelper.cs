// Stands in for MahApps.Metro's TreeHelper: the lookups of child elements that the parts' behaviours
// and converters call.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    public static class TreeHelper
    {
        /// <summary>
        /// First element of type T below parent in the visual tree, depth first. With a name, only an
        /// element of that name counts; a null or empty name takes the first of the type. A null parent
        /// finds nothing.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName = null)
            where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            foreach (var child in GetVisualChildren(parent))
            {
                if (child is T found && (string.IsNullOrEmpty(childName) || (child is FrameworkElement element && element.Name == childName)))
                {
                    return found;
                }

                var below = FindChild<T>(child, childName);
                if (below != null)
                {
                    return below;
                }
            }

            return null;
        }

        /// <summary>
        /// Every element of type T below source, depth first: through the visual tree when
        /// forceUsingTheVisualTreeHelper is set, else through the logical tree. A null source finds
        /// nothing.
        /// </summary>
        public static IEnumerable<T> FindChildren<T>(this DependencyObject source, bool forceUsingTheVisualTreeHelper)
            where T : DependencyObject
        {
            if (source == null)
            {
                yield break;
            }

            var children = forceUsingTheVisualTreeHelper ? GetVisualChildren(source) : GetChildObjects(source);
            foreach (var child in children)
            {
                if (child is T found)
                {
                    yield return found;
                }

                foreach (var below in FindChildren<T>(child, forceUsingTheVisualTreeHelper))
                {
                    yield return below;
                }
            }
        }

        /// <summary>
        /// The logical children of parent that are elements.
        /// </summary>
        public static IEnumerable<DependencyObject> GetChildObjects(this DependencyObject parent)
        {
            return LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>();
        }

        private static IEnumerable<DependencyObject> GetVisualChildren(DependencyObject parent)
        {
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                yield return VisualTreeHelper.GetChild(parent, i);
            }
        }
    }
}
