/*
 * All three inputs come from XAML through dependency properties. The check runs on the tunneling
 * left-button event, before the border's children handle the press. The event is not marked
 * handled, so the click still reaches them. The handler is added in OnAttached and removed in
 * OnDetaching.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.Components.Audio;

namespace QuabeVia.Components.DialBoard
{
    /// <summary>
    /// When the border is left-clicked, asks the audio device manager whether the bound device is
    /// usable, and runs ShowDeviceNotUsableNotificationCommand when it is not.
    /// </summary>
    public class IsDeviceUsableBehaviour : Behavior<Border>
    {
        public static readonly DependencyProperty ShowDeviceNotUsableNotificationProperty = DependencyProperty.Register(
            nameof(ShowDeviceNotUsableNotificationCommand), typeof(ICommand), typeof(IsDeviceUsableBehaviour), new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// No default is given, so this must be bound before the first click; the handler
        /// dereferences it directly.
        /// </summary>
        public static readonly DependencyProperty AudioDeviceManagerProperty = DependencyProperty.Register(
            nameof(AudioDeviceManager), typeof(IAudioDeviceManager), typeof(IsDeviceUsableBehaviour), new PropertyMetadata(default(IAudioDeviceManager)));

        /// <summary>
        /// Must also be bound before the first click; its DeviceDestination is what the manager is
        /// asked about.
        /// </summary>
        public static readonly DependencyProperty AudioDeviceProperty = DependencyProperty.Register(
            nameof(AudioDevice), typeof(IAudioItem), typeof(IsDeviceUsableBehaviour), new PropertyMetadata(default(IAudioItem)));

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

        private void AssociatedObjectOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!AudioDeviceManager.IsDeviceUsable(AudioDevice.DeviceDestination))
            {
                // Runs with a null parameter; an unbound command means the click goes through with
                // no notification.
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
