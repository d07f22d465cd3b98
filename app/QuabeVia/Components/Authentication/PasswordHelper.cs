/*
 * Attached properties that bind a PasswordBox's text to a SecureString. Setting Attach to true
 * subscribes to PasswordChanged, so each edit is copied into the Password property as a
 * SecureString. A Password value coming from a binding is written back into the box as plain text,
 * and the private IsUpdating flag stops an edit from looping back into the box that raised it.
 */
using System.Security;
using System.Windows;
using System.Windows.Controls;
using DrameNix.Common.Extensions;

namespace QuabeVia.Components.Authentication
{
    public static class PasswordHelper
    {
        //Password
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.RegisterAttached("Password",
                typeof(SecureString), typeof(PasswordHelper),
                new FrameworkPropertyMetadata(new SecureString(), FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordPropertyChanged));

        /// <summary>
        /// Turning this on or off adds or removes the PasswordChanged handler on the box.
        /// </summary>
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(PasswordHelper), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, Attach));


        /// <summary>
        /// True only while PasswordChanged is pushing the box's text into Password.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
            DependencyProperty.RegisterAttached("IsUpdating", typeof(bool), typeof(PasswordHelper));

        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static SecureString GetPassword(DependencyObject dp)
        {
            return (SecureString)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, SecureString value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }


        /// <summary>
        /// Runs whenever Password changes, from a binding or from PasswordChanged.
        /// </summary>
        private static void OnPasswordPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // The handler is detached while the box is written, so setting passwordBox.Password
            // below does not raise PasswordChanged and re-enter this method.
            passwordBox.PasswordChanged -= PasswordChanged;

            // When the change came from the box itself its text already matches, so it is not
            // written back.
            if (!GetIsUpdating(passwordBox))
            {
                // A null or non-SecureString value leaves the box with a null Password.
                passwordBox.Password = (e.NewValue as SecureString)?.ConvertToUnsecureString();
            }
            passwordBox.PasswordChanged += PasswordChanged;
        }

        /// <summary>
        /// Only PasswordBox targets are handled. Removing the handler for a true old value before
        /// adding for a true new value keeps at most one subscription from this path.
        /// </summary>
        private static void Attach(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is PasswordBox passwordBox))
                return;

            if ((bool)e.OldValue)
                passwordBox.PasswordChanged -= PasswordChanged;

            if ((bool)e.NewValue)
                passwordBox.PasswordChanged += PasswordChanged;
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // Raising IsUpdating around SetPassword tells OnPasswordPropertyChanged to skip
            // copying the value back into this box.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password.ConvertToSecureString());
            SetIsUpdating(passwordBox, false);
        }
    }
}
