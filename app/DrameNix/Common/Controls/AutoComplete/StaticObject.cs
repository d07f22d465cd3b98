/*
 * A DependencyObject with a single bindable Item value, so any object can be held where a
 * dependency object is needed.
 */
using System.Windows;

namespace DrameNix.Common.Controls.AutoComplete
{
    public class StaticObject : DependencyObject
    {
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register(
            "Item", typeof (object), typeof (StaticObject), new PropertyMetadata(default(object)));

        public object Item
        {
            get { return GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }
    }
}
