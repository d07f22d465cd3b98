/*
 * Attached to a Grid, this behavior blocks left clicks from reaching the grid's contents when the
 * bound user status does not allow an outgoing call. Clicks on SIP intercom entries are not
 * blocked. The values come in through dependency properties so they can be set by binding. The
 * handler subscribed in OnAttached is removed in OnDetaching.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.DynamicIntercom;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace QuabeVia.Components.DynamicIntercom
{
    [ExcludeFromCodeCoverage]
    public class MouseClickBehavior : Behavior<Grid>
    {
        public bool IsSipIntercom
        {
            get { return (bool)GetValue(IsSipIntercomProperty); }
            set { SetValue(IsSipIntercomProperty, value); }
        }

        public IDynamicIntercomUserService DynamicIntercomUserService
        {
            get { return (IDynamicIntercomUserService)GetValue(DynamicIntercomUserServiceProperty); }
            set { SetValue(DynamicIntercomUserServiceProperty, value); }
        }

        public DynamicIntercomUserStatus Status
        {
            get { return (DynamicIntercomUserStatus)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }
        public static readonly DependencyProperty DynamicIntercomUserServiceProperty =
            DependencyProperty.Register("DynamicIntercomUserService", typeof(IDynamicIntercomUserService), typeof(MouseClickBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Defaults to Unknown; CanMakeOutgoingCall decides whether that status permits a call.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
           DependencyProperty.Register("Status", typeof(DynamicIntercomUserStatus), typeof(MouseClickBehavior), new PropertyMetadata(DynamicIntercomUserStatus.Unknown));

        /// <summary>
        /// Defaults to false, so without a binding only the status decides.
        /// </summary>
        public static readonly DependencyProperty IsSipIntercomProperty =
            DependencyProperty.Register("IsSipIntercom", typeof(bool), typeof(MouseClickBehavior), new PropertyMetadata(false));

        protected override void OnAttached()
        {
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            base.OnDetaching();
        }

        private void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handling the preview event stops the click before the grid's children see it. For
            // example, a non-SIP entry whose status fails CanMakeOutgoingCall is blocked, while
            // IsSipIntercom set to true lets every click through.
            e.Handled = !Status.CanMakeOutgoingCall() && !IsSipIntercom;
        }
    }
}
