/*
 * Maps the selected settings view model to the caption shown for it. Convert runs a fixed sequence
 * of type tests and returns the label of the first match. ConvertBack leaves the source unchanged,
 * so in practice the binding only flows one way.
 */
using DrameNix.Common.Converters;
using QuabeVia.Components.Neighbor;
using QuabeVia.Components.Settings.Application;
using QuabeVia.Components.Settings.AudioWizardNew;
using QuabeVia.Components.Settings.ButtonBoard;
using QuabeVia.Components.Settings.CloudDialtone;
using QuabeVia.Components.Settings.CloudHub;
using C9CallTypes.Pbx.Wpf.Settings;
using QuabeVia.Components.Settings.FunctionKeys;
using QuabeVia.Components.Settings.Groups;
using QuabeVia.Components.Settings.Notifications;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Converter
{
  [ValueConversion(typeof(Components.ISelectableViewModel), typeof(string))]
  public class SelectableViewModelToStringConverter : CachedMarkupExtension, IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // A null or unset input leaves the target as it is instead of blanking the caption.
      if (value == null || value == DependencyProperty.UnsetValue)
        return Binding.DoNothing;

      // General Settings
      if (value is ApplicationViewModel)
        return "Application";
      if (value is GroupsViewModel)
        return "Broadcast Groups";
      if (value is AudioWizardViewModel)
        return "Audio Devices";
      if (value is NotificationsViewModel)
        return "Notifications";

      // CloudHub Settings
      if (value is CloudHubSettingsViewModel)
        return "CloudHub";
      if (value is CloudHubVersionMismatchSettingsViewModel)
        return "Update CloudHub";
      if (value is FunctionKeySettingsViewModel)
        return "Function Buttons";
      if (value is ClickToCallSettingsViewModel)
        return "Click to Call";
      if (value is CloudDialtoneSettingsViewModel)
        return "Cloud Dial Tone";
      if (value is ButtonBoardViewModel)
        return "Button Board";
      // This is an interface test, so any implementing type gets "Neighbors". Because the tests
      // run top to bottom, a type that also matches an earlier test gets that earlier label.
      if (value is IDynamicNeighborsViewModel)
        return "Neighbors";

      // Log Out
      if (value is ExitApplicationViewModel)
        return "Log Out";

      // Unmatched types clear the caption to empty instead of returning DoNothing.
      return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return Binding.DoNothing;
    }
  }
}
