/*
 * Binds a ProgressBar's Value to the volume of one audio device, read from the
 * AudioDeviceVolumeService of an audio device manager. Setup is attempted from three places:
 * attaching to the bar, TargetDevice changing to a non-None value, and the manager first becoming
 * non-null. Every attempt goes through SetupBinding, which does nothing until the bar, the manager
 * and a target are all present. XAML may therefore set the two properties before or after
 * attaching, and the binding appears once the last piece arrives.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Interactivity;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;

namespace QuabeVia.Components.CallWell
{
    public class VolumeBehavior : Behavior<ProgressBar>
    {
        public static readonly DependencyProperty TargetDeviceProperty =
            DependencyProperty.Register(
                "TargetDevice", typeof(AudioDeviceTarget), typeof(VolumeBehavior),
                new PropertyMetadata(AudioDeviceTarget.None, TargetDeviceUpdated));

        private static void TargetDeviceUpdated(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as VolumeBehavior)?.UpdateTargetDevice((AudioDeviceTarget)e.OldValue, (AudioDeviceTarget)e.NewValue);
        }

        /// <summary>
        /// The binding is set up again on every change to a device, so a change between devices
        /// rebinds to the new device's volume.
        /// </summary>
        public void UpdateTargetDevice(AudioDeviceTarget eOldValue, AudioDeviceTarget eNewValue)
        {
            // Switching to None does nothing, so the bar keeps whatever binding it had before.
            if (eNewValue != AudioDeviceTarget.None)
            {
                SetupBinding();
            }
        }

        public AudioDeviceTarget TargetDevice
        {
            get => (AudioDeviceTarget)GetValue(TargetDeviceProperty);
            set => SetValue(TargetDeviceProperty, value);
        }

        public static readonly DependencyProperty AudioDeviceManagerProperty =
            DependencyProperty.Register(
                "AudioDeviceManager", typeof(IAudioDeviceManager), typeof(VolumeBehavior),
                new PropertyMetadata(null, PropertyChangedCallback));

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as VolumeBehavior)?.UpdateAudioDeviceManager(e.OldValue as IAudioDeviceManager, e.NewValue as IAudioDeviceManager);
        }

        public IAudioDeviceManager AudioDeviceManager
        {
            get => (IAudioDeviceManager)GetValue(AudioDeviceManagerProperty);
            set => SetValue(AudioDeviceManagerProperty, value);
        }

        /// <summary>
        /// Only the first non-null manager triggers setup; replacing one manager with
        /// another keeps the old binding source.
        /// </summary>
        public void UpdateAudioDeviceManager(IAudioDeviceManager oldValue, IAudioDeviceManager newValue)
        {
            if (oldValue == null && newValue != null)
            {
                SetupBinding();
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            SetupBinding();
        }

        private void SetupBinding()
        {
            // All three checks are needed because the property callbacks can fire before
            // OnAttached, while AssociatedObject is still null. SetBinding replaces any earlier
            // binding on Value.
            if (AudioDeviceManager != null && TargetDevice != AudioDeviceTarget.None && AssociatedObject != null)
            {
                // Source is the service instance read at this moment; if the manager's
                // AudioDeviceVolumeService is replaced later, the binding does not follow it.
                AssociatedObject.SetBinding(RangeBase.ValueProperty, new Binding(GetPath())
                {
                    Source = AudioDeviceManager.AudioDeviceVolumeService
                });
            }
        }

        /// <summary>
        /// Maps the target to a property name on the volume service, e.g. LHS gives LhsVolume; any
        /// other target gives an empty path.
        /// </summary>
        private string GetPath()
        {
            if (TargetDevice == AudioDeviceTarget.Mic)
            {
                return "MicVolume";
            }

            if (TargetDevice == AudioDeviceTarget.LHS)
            {
                return "LhsVolume";
            }

            if (TargetDevice == AudioDeviceTarget.RHS)
            {
                return "RhsVolume";
            }

            return String.Empty;
        }
    }
}
