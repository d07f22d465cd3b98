/*
 * Binds an audio-device ComboBox's selected item and enabled state once both device managers are
 * set and the ComboBox's DataContext is an IAudioItem. Attachment, DataContext changes and the
 * dependency-property callbacks all lead to TrySetupBinding, which picks the binding path from the
 * item's DeviceDestination and IsInput. A successful bind marks the behavior as set up and unhooks
 * the DataContext handler, so later DataContext changes are ignored. A new AudioItem value still
 * re-runs the binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Converters;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Interactivity;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    [ExcludeFromCodeCoverage]
    public class AudioItemComboBoxBindingBehavior : Behavior<ComboBox>
    {
        /// <summary>
        /// Both manager properties share one change callback, and that callback retries only while
        /// setup has not yet succeeded.
        /// </summary>
        public static readonly DependencyProperty AudioDeviceManagerProperty = DependencyProperty.Register("AudioDeviceManager", typeof(IAudioDeviceManager), typeof(AudioItemComboBoxBindingBehavior), new PropertyMetadata(null, OnAudioDeviceManagerChanged));
        public static readonly DependencyProperty C9DeviceManagerProperty = DependencyProperty.Register("C9DeviceManager", typeof(IC9DeviceManager), typeof(AudioItemComboBoxBindingBehavior), new PropertyMetadata(null, OnAudioDeviceManagerChanged));
        /// <summary>
        /// Set by Cleanup after a successful bind. It stays false while any precondition is
        /// missing, so each later trigger tries again.
        /// </summary>
        bool _isSetup;

        public static readonly DependencyProperty AudioItemProperty =
            DependencyProperty.Register("AudioItem", typeof(IAudioItem), typeof(AudioItemComboBoxBindingBehavior), new PropertyMetadata(null, OnAudioItemChanged));

        /// <summary>
        /// Retries without checking _isSetup, so a new AudioItem rebinds even after setup. The
        /// binding still reads the ComboBox's DataContext, not this property.
        /// </summary>
        static void OnAudioItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as AudioItemComboBoxBindingBehavior)?.TrySetupBinding();
        }

        /// <summary>
        /// Plain CLR property with no change callback. It is read only inside TrySetupBinding, so
        /// it must be set before the binding succeeds.
        /// </summary>
        public bool IsInput { get; set; }

        public IAudioItem AudioItem
        {
            get => (IAudioItem) GetValue(AudioItemProperty);
            set => SetValue(AudioItemProperty, value);
        }

        static void OnAudioDeviceManagerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var behavior = obj as AudioItemComboBoxBindingBehavior;

            if (behavior != null && behavior._isSetup == false)
            {
                behavior?.TrySetupBinding();
            }
        }
        
        public IAudioDeviceManager AudioDeviceManager
        {
            get => (IAudioDeviceManager) GetValue(AudioDeviceManagerProperty);
            set => SetValue(AudioDeviceManagerProperty, value);
        }

        public IC9DeviceManager C9DeviceManager
        {
            get => (IC9DeviceManager)GetValue(C9DeviceManagerProperty);
            set => SetValue(C9DeviceManagerProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            if (_isSetup == false)
            {
                // Removing the handler before adding it keeps a repeated attach from registering
                // it twice.
                AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;
                AssociatedObject.DataContextChanged += AssociatedObjectOnDataContextChanged;
                TrySetupBinding();
            }

        }

        void AssociatedObjectOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (_isSetup == false)
            {
                TrySetupBinding();
            }
        }

        public void TrySetupBinding()
        {
            // C9DeviceManager is only checked for null here. Both managers must be present before
            // any binding is made.
            if (AudioDeviceManager != null && C9DeviceManager != null)
            {
                if (AssociatedObject?.DataContext is IAudioItem audioItem)
                {
                    // Example: IsInput false and destination LeftHandset give the path
                    // DataContext.AudioDeviceManager.LeftHandset.Output.
                    var deviceType = IsInput ? "Input" : "Output";

                    switch (audioItem.DeviceDestination)
                    {
                        case AudioDeviceTarget.Microphone:
                            // SelectedItem follows the device manager on the DataContext of the
                            // nearest UserControl ancestor, while IsEnabled below takes this
                            // behavior's own AudioDeviceManager property as its source.
                            AssociatedObject.SetBinding(Selector.SelectedItemProperty, new Binding($"DataContext.AudioDeviceManager.Microphone.{deviceType}")
                            {
                                RelativeSource = new RelativeSource { AncestorType = typeof(UserControl) }
                            });
                            // IsEnabled tracks the target's IsUsed flag, passed through
                            // ReverseBooleanConverter.Default.
                            AssociatedObject.SetBinding(UIElement.IsEnabledProperty, new Binding("IsUsed")
                            {
                                Source = AudioDeviceManager.Microphone,
                                Converter = ReverseBooleanConverter.Default
                            });
                            Cleanup();
                            break;
                        case AudioDeviceTarget.LeftHandset:
                            AssociatedObject.SetBinding(Selector.SelectedItemProperty, new Binding($"DataContext.AudioDeviceManager.LeftHandset.{deviceType}")
                            {
                                RelativeSource = new RelativeSource { AncestorType = typeof(UserControl) }
                            });
                            AssociatedObject.SetBinding(UIElement.IsEnabledProperty, new Binding("IsUsed")
                            {
                                Source = AudioDeviceManager.LeftHandset,
                                Converter = ReverseBooleanConverter.Default
                            });
                            Cleanup();
                            break;
                        case AudioDeviceTarget.RightHandset:
                            AssociatedObject.SetBinding(Selector.SelectedItemProperty, new Binding($"DataContext.AudioDeviceManager.RightHandset.{deviceType}")
                            {
                                RelativeSource = new RelativeSource { AncestorType = typeof(UserControl) }
                            });
                            AssociatedObject.SetBinding(UIElement.IsEnabledProperty, new Binding("IsUsed")
                            {
                                Source = AudioDeviceManager.RightHandset,
                                Converter = ReverseBooleanConverter.Default
                            });
                            Cleanup();
                            break;
                        default:
                            // Any destination other than the three handled targets throws and
                            // leaves setup incomplete.
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }

        }

        /// <summary>
        /// Marks setup as done and detaches the DataContext handler. It is called only after both
        /// bindings are set.
        /// </summary>
        void Cleanup()
        {
            _isSetup = true;
            AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;
        }
    }



}
