/*
 * Makes a TreeView's selected item available as a bindable SelectedItem property by copying each
 * selection change from the tree into it. The copy flows only from tree to property: setting
 * SelectedItem does not select a node in the tree.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace QuabeVia.Components.Community
{
    [ExcludeFromCodeCoverage]
    public class TreeViewSelectedItemBehavior : Behavior<TreeView>
    {
        #region Fields

        /// <summary>
        /// Registered to bind two-way by default, so a binding in XAML pushes each selection back
        /// to its source without naming a mode.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof (object), typeof (TreeViewSelectedItemBehavior), new FrameworkPropertyMetadata(null) {BindsTwoWayByDefault = true});

        #endregion

        #region Properties

        public object SelectedItem {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        #endregion

        #region Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribes only while a tree is still attached, guarding against a null
            // AssociatedObject.
            if (AssociatedObject != null)
                AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItem = e.NewValue;
        }

        #endregion
    }
}
