/*
 * Maps a settings page view model to the title shown for it, such as "Audio Devices" for the audio
 * wizard. Only the runtime type of the value matters. No member of the view model is read.
 */
using C9CallTypes.CloudDialTone.Wpf.Settings;
using C9CallTypes.Group.Wpf.Settings;
using C9CallTypes.Pbx.Wpf.Settings;
using C9ButtonBoard.Wpf.Settings;
using DrameNix.Common.Converters;
using QuabeVia.Components;
using QuabeVia.Components.Settings.Application;
using QuabeVia.Components.Settings.AudioWizardNew;
using QuabeVia.Components.Settings.FunctionKeys;
using QuabeVia.Components.Settings.Notifications;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using QuabeVia.Components.Neighbor;
using QuabeVia.Components.Settings.CloudHub;
using C9CloudHub.Wpf;

namespace QuabeVia.Converter
{
    /// <summary>
    /// Generates a display name for the ViewModel being passed in.
    /// </summary>
    [ValueConversion(typeof(ISelectableViewModel), typeof(string))]
    public class SelectableViewModelToStringConverter : CachedMarkupExtension, IValueConverter
    {
        /// <summary>
        /// Unlisted types fall to the default branch and get an empty string, so they show no title
        /// rather than a type name.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                // Returning Binding.DoNothing for null or an unset value leaves the target's
                // current text unchanged, rather than clearing it.
                return Binding.DoNothing;
            }

            // Cases are checked from top to bottom. A value that matches more than one pattern,
            // for example through the IDynamicNeighborsViewModel interface, gets the first
            // matching title.
            switch (value)
            {
                case ApplicationViewModel _:
                    return "Application";
                case GroupsViewModel _:
                    return "Broadcast Groups";
                case AudioWizardViewModel _:
                    return "Audio Devices";
                case NotificationsViewModel _:
                    return "Notifications";
                case CloudHubSettingsViewModel _:
                    return "CloudHub";
                case CloudHubVersionMismatchSettingsViewModel _:
                    return "Update CloudHub";
                case FunctionKeySettingsViewModel _:
                    return "Function Buttons";
                case ClickToCallSettingsViewModel _:
                    return "Click to Call";
                case CloudDialtoneSettingsViewModel _:
                    return "Cloud Dial Tone";
                // ButtonBoardViewModel comes from the C9ButtonBoard settings namespace, not from
                // the application's own components.
                case ButtonBoardViewModel _:
                    return "Button Board";
                case IDynamicNeighborsViewModel _:
                    return "Neighbors";
                case ExitApplicationViewModel _:
                    return "Log Out";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returning Binding.DoNothing means any edit to the text is never written back to the
        /// bound view model.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
