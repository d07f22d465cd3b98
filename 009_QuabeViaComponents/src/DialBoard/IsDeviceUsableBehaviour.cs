/*
 * Watches left mouse presses on a Border and, when the bound device manager reports the bound
 * audio device's destination as not usable, runs a notification command. The three dependency
 * properties are expected to be set through bindings before a press arrives. OnAttached subscribes
 * the press handler and OnDetaching removes it, so the Border keeps no reference to the behaviour
 * after detaching.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.Components.Audio;

namespace QuabeVia.Components.DialBoard
{
    public class IsDeviceUsableBehaviour : Behavior<Border>
    {
        public static readonly DependencyProperty ShowDeviceNotUsableNotificationProperty =
            DependencyProperty.Register(nameof(ShowDeviceNotUsableNotificationCommand), typeof(ICommand), typeof(IsDeviceUsableBehaviour), new PropertyMetadata(null));

        public static readonly DependencyProperty AudioDeviceManagerProperty =
            DependencyProperty.Register(nameof(AudioDeviceManager), typeof(IAudioDeviceManager), typeof(IsDeviceUsableBehaviour), new PropertyMetadata(null));

        public static readonly DependencyProperty AudioDeviceProperty =
            DependencyProperty.Register(nameof(AudioDevice), typeof(IAudioItem), typeof(IsDeviceUsableBehaviour), new PropertyMetadata(null));

        public ICommand ShowDeviceNotUsableNotificationCommand
        {
            get => (ICommand)GetValue(ShowDeviceNotUsableNotificationProperty);
            set => SetValue(ShowDeviceNotUsableNotificationProperty, value);
        }

        public IAudioDeviceManager AudioDeviceManager
        {
            get => (IAudioDeviceManager)GetValue(AudioDeviceManagerProperty);
            set => SetValue(AudioDeviceManagerProperty, value);
        }

        public IAudioItem AudioDevice
        {
            get => (IAudioItem)GetValue(AudioDeviceProperty);
            set => SetValue(AudioDeviceProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObjectOnPreviewMouseLeftButtonDown;
        }

        /// <summary>
        /// Uses the tunnelling preview event, so the check runs before the Border's children see
        /// the press. e.Handled is left unchanged, so the press still reaches them whether or not
        /// the notification is shown.
        /// </summary>
        private void AssociatedObjectOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!AudioDeviceManager.IsDeviceUsable(AudioDevice.DeviceDestination))
            {
                // Runs with a null parameter, and a null command means nothing is shown.
                ShowDeviceNotUsableNotificationCommand?.Execute(null);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            this.AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObjectOnPreviewMouseLeftButtonDown;
        }
    }
}
