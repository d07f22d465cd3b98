/*
 * Attached to a ComboBox, binds its SelectedItem and IsEnabled to the audio endpoint that matches
 * the IAudioItem in the combo box's DataContext. Setup is attempted when the behavior attaches,
 * when either manager property changes, when AudioItem changes and when the DataContext changes.
 * It only succeeds once both managers are set and the DataContext is an IAudioItem. After a
 * successful setup, Cleanup marks the behavior as done and drops the DataContext handler, so later
 * manager and DataContext changes no longer rebind.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    [ExcludeFromCodeCoverage]
    public class AudioItemComboBoxBindingBehavior : System.Windows.Interactivity.Behavior<ComboBox>
    {
        /// <summary>
        /// Set by Cleanup once bindings are applied; it stops the manager and DataContext callbacks
        /// from binding a second time.
        /// </summary>
        private bool _isSetup;

        /// <summary>
        /// AudioDeviceManagerProperty
        /// </summary>
        public static readonly DependencyProperty AudioDeviceManagerProperty = DependencyProperty.Register("AudioDeviceManager",
            typeof(IAudioDeviceManager), typeof(AudioItemComboBoxBindingBehavior), new PropertyMetadata(null, OnAudioDeviceManagerChanged));


        /// <summary>
        /// C9DeviceManagerProperty
        /// </summary>
        public static readonly DependencyProperty C9DeviceManagerProperty = DependencyProperty.Register("C9DeviceManager",
            typeof(IC9DeviceManager), typeof(AudioItemComboBoxBindingBehavior), new PropertyMetadata(null, OnAudioDeviceManagerChanged));


        /// <summary>
        /// AudioItemProperty
        /// </summary>
        public static readonly DependencyProperty AudioItemProperty = DependencyProperty.Register("AudioItem",
            typeof(IAudioItem), typeof(AudioItemComboBoxBindingBehavior), new PropertyMetadata(null, OnAudioItemChanged));

        /// <summary>
        /// Unlike the manager callback, this does not check _isSetup, so every AudioItem change
        /// reruns TrySetupBinding. The bindings are still built from the DataContext, not from
        /// AudioItem.
        /// </summary>
        private static void OnAudioItemChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (obj as AudioItemComboBoxBindingBehavior)?.TrySetupBinding();
        }

        /// <summary>
        /// A plain CLR property, so it can't be a binding target. It is read only when
        /// TrySetupBinding runs, where it picks the Input or Output path segment.
        /// </summary>
        public bool IsInput { get; set; }

        /// <summary>
        /// AudioItem
        /// </summary>
        public IAudioItem AudioItem
        {
            get { return (IAudioItem)GetValue(AudioItemProperty); }
            set { SetValue(AudioItemProperty, value); }
        }

        /// <summary>
        /// Shared by both manager properties. This can run before the behavior is attached;
        /// AssociatedObject is then null and TrySetupBinding binds nothing.
        /// </summary>
        private static void OnAudioDeviceManagerChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var audioGain = obj as AudioItemComboBoxBindingBehavior;
            if (audioGain != null && !audioGain._isSetup)
            {
                audioGain?.TrySetupBinding();
            }
        }

        /// <summary>
        /// AudioDeviceManager
        /// </summary>
        public IAudioDeviceManager AudioDeviceManager
        {
            get { return (IAudioDeviceManager)GetValue(AudioDeviceManagerProperty); }
            set { SetValue(AudioDeviceManagerProperty, value); }
        }

        /// <summary>
        /// C9DeviceManager
        /// </summary>
        public IC9DeviceManager C9DeviceManager
        {
            get { return (IC9DeviceManager) GetValue(C9DeviceManagerProperty); }
            set { SetValue(C9DeviceManagerProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            if (!_isSetup)
            {
                // Removing the handler before adding it keeps a single subscription if OnAttached
                // runs more than once. The immediate attempt covers a DataContext and managers
                // that are already present at attach time.
                AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;
                AssociatedObject.DataContextChanged += AssociatedObjectOnDataContextChanged;
                TrySetupBinding();
            }
        }

        /// <summary>
        /// Retries setup when the DataContext becomes an IAudioItem after the managers were already
        /// set.
        /// </summary>
        private void AssociatedObjectOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (!_isSetup)
            {
                TrySetupBinding();
            }
        }

        /// <summary>
        /// Has no effect unless both managers are set, the behavior is attached and the DataContext
        /// is an IAudioItem. C9DeviceManager is only checked for null here.
        /// </summary>
        public void TrySetupBinding()
        {
            if (AudioDeviceManager != null && C9DeviceManager != null)
            {
                var audioItem = AssociatedObject?.DataContext as IAudioItem;

                if (audioItem != null)
                {
                    // For example, IsInput false with a LeftHandset item gives the path
                    // DataContext.AudioDeviceManager.LeftHandset.Output.
                    string isInputPath = IsInput ? "Input" : "Output";

                    switch (audioItem.DeviceDestination)
                    {
                        case AudioDeviceTarget.Microphone:
                            // The selected device comes from the DataContext of the nearest
                            // UserControl ancestor, not from this behavior's AudioDeviceManager.
                            // That view model must therefore expose AudioDeviceManager.Microphone
                            // with Input and Output.
                            Binding microphoneSelectedBinding = new Binding
                            {
                                RelativeSource = new RelativeSource
                                {
                                    AncestorType = typeof(UserControl)
                                },
                                Path = new PropertyPath($"DataContext.AudioDeviceManager.Microphone.{isInputPath}")
                            };

                            AssociatedObject.SetBinding(Selector.SelectedItemProperty, microphoneSelectedBinding);
                            // IsEnabled follows the endpoint's IsUsed on this behavior's
                            // AudioDeviceManager, passed through ReverseBooleanConverter.
                            AssociatedObject.SetBinding(UIElement.IsEnabledProperty, new Binding("IsUsed")
                            {
                                Source = AudioDeviceManager.Microphone,
                                Converter = ReverseBooleanConverter.Default
                            });
                            // Without this call, later DataContext or manager changes would
                            // replace the bindings again.
                            Cleanup();
                            break;
                        case AudioDeviceTarget.LeftHandset:
                            Binding leftHandsetSelectedBinding = new Binding
                            {
                                RelativeSource = new RelativeSource
                                {
                                    AncestorType = typeof(UserControl)
                                },
                                Path = new PropertyPath($"DataContext.AudioDeviceManager.LeftHandset.{isInputPath}")
                            };

                            AssociatedObject.SetBinding(Selector.SelectedItemProperty, leftHandsetSelectedBinding);
                            AssociatedObject.SetBinding(UIElement.IsEnabledProperty, new Binding("IsUsed")
                            {
                                Source = AudioDeviceManager.LeftHandset,
                                Converter = ReverseBooleanConverter.Default
                            });
                            Cleanup();
                            break;
                        case AudioDeviceTarget.RightHandset:
                            Binding rightHandsetSelectedBinding = new Binding
                            {
                                RelativeSource = new RelativeSource
                                {
                                    AncestorType = typeof(UserControl)
                                },
                                Path = new PropertyPath($"DataContext.AudioDeviceManager.RightHandset.{isInputPath}")
                            };

                            AssociatedObject.SetBinding(Selector.SelectedItemProperty, rightHandsetSelectedBinding);
                            AssociatedObject.SetBinding(UIElement.IsEnabledProperty, new Binding("IsUsed")
                            {
                                Source = AudioDeviceManager.RightHandset,
                                Converter = ReverseBooleanConverter.Default
                            });
                            Cleanup();
                            break;
                        // Any DeviceDestination other than the three handled targets throws, and
                        // this can happen during attach or on a DataContext change.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }

        /// <summary>
        /// Ends setup for good: the flag blocks the manager and DataContext callbacks, and removing
        /// the handler stops DataContext notifications.
        /// </summary>
        private void Cleanup()
        {
            _isSetup = true;
            AssociatedObject.DataContextChanged -= AssociatedObjectOnDataContextChanged;
        }
    }
}
