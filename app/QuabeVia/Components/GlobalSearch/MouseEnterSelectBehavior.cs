/*
 * Selects a result row when the mouse enters it. The behavior is attached to the Border that wraps
 * an item and passes the Border's DataContext, which is the item, to a bound command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.GlobalSearch
{
    public class MouseEnterSelectBehavior : Behavior<Border>
    {
        #region Public Properties

        public static readonly DependencyProperty SelectItemCommandProperty = DependencyProperty.Register("SelectItemCommand", typeof(ICommand), typeof(MouseEnterSelectBehavior), new PropertyMetadata(default(ICommand)));

        public ICommand SelectItemCommand
        {
            get => (ICommand)GetValue(SelectItemCommandProperty);
            set => SetValue(SelectItemCommandProperty, value);
        }

        #endregion Public Properties

        #region Overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            // attach event handler to the frame that contains the item
            // on mouse enter send a message up telling everything to select this item
            AssociatedObject.MouseEnter += AssociatedObjectOnMouseEnter;
        }

        private void AssociatedObjectOnMouseEnter(object sender, MouseEventArgs e)
        {
            // The parameter is whatever DataContext the Border holds at that moment. Nothing runs
            // if no command is bound.
            SelectItemCommand?.Execute(AssociatedObject.DataContext);
        }

        #endregion Overrides
    }
}
