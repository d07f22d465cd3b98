/*
 * Mirrors a TreeView's selected item into the bindable SelectedItem property by copying the new
 * value on every SelectedItemChanged event. The property binds two-way by default, but assigning
 * it does not change the tree's selection, since no property-changed callback is registered.
 */
#region

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Interactivity;

#endregion

namespace QuabeVia.Components.Community
{
	[ExcludeFromCodeCoverage]
	public class TreeViewSelectedItemBehavior : Behavior<System.Windows.Controls.TreeView>
	{
		#region Internal properties

		public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem",
			typeof(object), typeof(TreeViewSelectedItemBehavior),
			new FrameworkPropertyMetadata(null) { BindsTwoWayByDefault = true });

		#endregion

		#region Public Methods

		protected override void OnAttached()
		{
			base.OnAttached();

			AssociatedObject.SelectedItemChanged += OnTreeViewSelectedItemChanged;
		}

		protected override void OnDetaching()
		{
			base.OnDetaching();

			// Unsubscribes only while an associated tree is still present.
			if (AssociatedObject != null) AssociatedObject.SelectedItemChanged -= OnTreeViewSelectedItemChanged;
		}

		#endregion

		#region Private Methods

		private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			SelectedItem = e.NewValue;
		}

		#endregion
	}
}
