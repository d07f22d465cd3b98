/*
 * Behavior for a Border that shows a fly-out. The View and ViewModel dependency properties are
 * usually bound to a service. Changing View replaces the border's Child. Changing ViewModel sets
 * the DataContext of the current child. Because each path also applies the other value, the result
 * is the same whether View or ViewModel changes first.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace QuabeVia.Components.Community.FlyOut
{
    public class CommunityFlyOutBehavior : Behavior<Border>
    {
        /// <summary>
        /// The FlyOut view, loaded into the FlyOut border.
        /// </summary>
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(object), typeof(CommunityFlyOutBehavior), new PropertyMetadata(null, ViewPropertyChangedCallBack));
        /// <summary>
        /// Forwards the old and new values to the instance, and only when the property belongs to a
        /// CommunityFlyOutBehavior.
        /// </summary>
        private static void ViewPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CommunityFlyOutBehavior inst)
            {
                inst.ViewChanged(e.OldValue, e.NewValue);
            }
        }
        public object View
        {
            get
            {
                return GetValue(ViewProperty);

            }
            set
            {
                SetValue(ViewProperty, value);

            }
        }
        /// <summary>
        /// The FlyOut viewmodel, the datacontext of FlyOut view.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(object), typeof(CommunityFlyOutBehavior), new PropertyMetadata(null, ViewModelPropertyChangedCallBack));
        private static void ViewModelPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CommunityFlyOutBehavior inst)
            {
                inst.ViewModelChanged(e.OldValue, e.NewValue);
            }
        }
        public object ViewModel
        {
            get
            {
                return GetValue(ViewModelProperty);

            }
            set
            {
                SetValue(ViewModelProperty, value);

            }
        }

        /// <summary>
        /// Uses reference comparison, so setting the same view instance again changes nothing.
        /// </summary>
        private void ViewChanged(object oldValue, object newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }

            // A new view that is a FrameworkElement is ignored while the behavior is not attached
            // to a border.
            if (newValue is FrameworkElement frameworkElement)
            {
                if (AssociatedObject != null)
                {
                    AssociatedObject.Child = frameworkElement;

                    // Takes the current ViewModel as DataContext only when one is already set;
                    // otherwise ViewModelChanged supplies it later.
                    if (ViewModel != null)
                    {
                        frameworkElement.DataContext = ViewModel;
                    }
                }     
            }
            else
            {
                // Any other value, including null, removes the border's child.
                AssociatedObject.Child = null;
            }
        }

        private void ViewModelChanged(object oldValue, object newValue)
        {
            if (oldValue == newValue)
            {
                return;
            }

            // Only a current child that is a FrameworkElement gets the new DataContext, which may
            // be null. With no child, the value waits until ViewChanged applies it.
            if (AssociatedObject?.Child is FrameworkElement frameworkElement)
            {
                frameworkElement.DataContext = newValue;
            }
        }
    }
}
