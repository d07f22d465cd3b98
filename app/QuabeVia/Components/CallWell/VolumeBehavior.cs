/*
 * Binds an attached ProgressBar's Value to the volume of one audio device, read from the
 * AudioDeviceManager's volume service and chosen by TargetDevice. The binding is made in
 * SetupBinding, which runs on attach, when TargetDevice changes to anything but None, and when
 * AudioDeviceManager goes from null to a value. It does nothing until the manager, a device other
 * than None and the progress bar are all present, so the two properties can be set in any order,
 * before or after attaching.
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
        public static readonly DependencyProperty TargetDeviceProperty = DependencyProperty.Register(nameof(TargetDevice), 
            typeof(AudioDeviceTarget), 
            typeof(VolumeBehavior), new PropertyMetadata(AudioDeviceTarget.None, TargetDeviceUpdated));

        public static readonly DependencyProperty AudioDeviceManagerProperty = DependencyProperty.Register(nameof(AudioDeviceManager),
            typeof(IAudioDeviceManager),
            typeof(VolumeBehavior), new PropertyMetadata(null, PropertyChangedCallback));

        private static void TargetDeviceUpdated(DependencyObject d, 
            DependencyPropertyChangedEventArgs e)
        {
            (d as VolumeBehavior)?.UpdateTargetDevice((AudioDeviceTarget)e.OldValue, (AudioDeviceTarget)e.NewValue);
        }

        /// <summary>
        /// Binds again whenever the device changes to a valid one, so switching between two valid
        /// devices follows the new device's volume.
        /// </summary>
        public void UpdateTargetDevice(AudioDeviceTarget eOldValue, AudioDeviceTarget eNewValue)
        {
            if (eNewValue != AudioDeviceTarget.None)
            {
                SetupBinding();
            }
        }

        public AudioDeviceTarget TargetDevice
        {
            get { return (AudioDeviceTarget)GetValue(TargetDeviceProperty); }
            set { SetValue(TargetDeviceProperty, value); }
        }


        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as VolumeBehavior)?.UpdateAudioDeviceManager(e.OldValue as IAudioDeviceManager, e.NewValue as IAudioDeviceManager);
        }

        public IAudioDeviceManager AudioDeviceManager
        {
            get => (IAudioDeviceManager)GetValue(AudioDeviceManagerProperty);
            set => SetValue(AudioDeviceManagerProperty, value);
        }

        public void UpdateAudioDeviceManager(IAudioDeviceManager oldValue, IAudioDeviceManager newValue)
        {
            // Only the first non-null manager binds; replacing one manager with another, or
            // clearing it, leaves the existing binding's Source unchanged.
            if (oldValue == null && newValue != null)
            {
                SetupBinding();
            }
        }


        protected override void OnAttached()
        {
            base.OnAttached();
            // Properties set before attaching found no AssociatedObject, so the binding is made
            // here.
            SetupBinding();
        }

        private void SetupBinding()
        {
            if (AudioDeviceManager != null)
            {
                if (TargetDevice != AudioDeviceTarget.None)
                {
                    if (AssociatedObject != null)
                    {
                        // SetBinding replaces any earlier binding on Value, so rebinding after a
                        // device change does not stack bindings.
                        AssociatedObject.SetBinding(RangeBase.ValueProperty, new Binding(GetPath())
                        {
                            Source = AudioDeviceManager.AudioDeviceVolumeService,
                        });
                    }
                }
            }
        }

        private string GetPath()
        {
            if (TargetDevice == AudioDeviceTarget.Mic)
            {
                // nameof yields only the last name, e.g. MicVolume, which the binding resolves
                // against the volume service set as Source.
                return nameof(AudioDeviceManager.AudioDeviceVolumeService.MicVolume);
            }

            if (TargetDevice == AudioDeviceTarget.LeftHandset)
            {
                return nameof(AudioDeviceManager.AudioDeviceVolumeService.LhsVolume);
            }

            if (TargetDevice == AudioDeviceTarget.RightHandset)
            {
                return nameof(AudioDeviceManager.AudioDeviceVolumeService.RhsVolume);
            }

            // Only Mic, LeftHandset and RightHandset map to a volume property; any other device
            // reaches this return.
            return String.Empty;
        }
    }
}
