/*
 * Turns a cloud dial tone line's state and audio devices into the short device label shown on its
 * button. The bound values are the preferred or active device (values[0]), whether it is valid
 * (values[1]), the CdtState (values[2]), the idle device (values[3]), an optional conference flag
 * (values[4]) and an optional active device (values[5]). Checks run in order, the first match
 * wins, and most paths end on the idle device.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Wpf.Utility;
using MineTra.Contracts;
using DrameNix.Common.Converters;
using DrameNix.Common.DialPadState;
using C9StateMachine;

namespace C9CallTypes.CloudDialTone.Wpf.Converters
{
  public class CdtDeviceMultiConverter : CachedMarkupExtension, IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Without the state or the idle device no label can be built, so the binding keeps its
      // current value.
      if (values == null || !values.Any() || values[2] == DependencyProperty.UnsetValue || values[3] == DependencyProperty.UnsetValue)
      {
        return Binding.DoNothing;
      }

      var state = (CdtState)values[2];
      var isConference = false;
      if (values.Length >= 5 && values[4] is bool raw)
      {
        isConference = raw;
      }

      if (isConference && state.IsIdle)
      {
        return "FWD";
      }

      AudioDeviceTarget idle;
      // An active device passed as a sixth value overrides every state-based choice below.
      if (values.Length == 6 && values[5] is AudioDeviceTarget activeDevice)
      {
        return activeDevice.ToShortString();
      }

      if (values.Take(3).Any(x => x == DependencyProperty.UnsetValue)) // Can be missing if some calltypes are not loaded (Cucm is needed for audible states and such)
      {
        idle = (AudioDeviceTarget)values[3];
        return idle.ToShortString();
      }

      var preferatbleOrActive = (AudioDeviceTarget)values[0];
      var preferedOrActiveIsValid = (bool)values[1];
      // On hold the preferred device is shown only while values[1] is true; a held call with
      // values[1] false shows the label of values[3].
      if (state.IsIHold || state.IsAllHold)
      {
        if (!preferedOrActiveIsValid)
        {
          return ((AudioDeviceTarget)values[3]).ToShortString();
        }
        return preferatbleOrActive.ToShortString();
      }
      if (state.IsIdle)
      {
        idle = (AudioDeviceTarget)values[3];
        return idle.ToShortString();
      }

      // A line in any other state shows the preferred device, and falls back to the idle device
      // when that is None.
      if (preferatbleOrActive != AudioDeviceTarget.None)
      {
        return preferatbleOrActive.ToShortString();
      }
      idle = (AudioDeviceTarget)values[3];
      return idle.ToShortString();
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
