/*
 * Builds the short device label for a speed dial button from six bound values. These are the call
 * type device (values[0]), the preferred device (values[1]), the line appearance model
 * (values[2]), an optional active device (values[4]) and a bool (values[5]).
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using C9CallTypes.CloudDialTone.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Converters;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.CloudDialTone.Wpf.Converters
{
  public class CdtSpeedDialDeviceMultiConverter : CachedMarkupExtension, IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Fewer than six values, or an unset value among the four that are cast below, leaves the
      // binding unchanged.
      if (values == null || !values.Any() || values.Length < 6
          || new[] { values[0], values[1], values[2], values[5] }.Contains(System.Windows.DependencyProperty.UnsetValue))
      {
        return Binding.DoNothing;
      }
      // The casts assume six bound values, none of the cast ones unset.
      var cdtState = (ICdtExtensionAppearanceModel)values[2];

      var outboundDevice = (bool)values[5];
      var preferredDevice = (AudioDeviceTarget)values[1];
      var callType = (AudioDeviceTarget)values[0];
      // With no line appearance, values[5] picks the preferred device when true and the call type
      // device when false.
      if (cdtState is null)
      {
        if (!outboundDevice)
        {
          return callType.ToShortString();
        }

        return preferredDevice.ToShortString();
      }

      // With a line appearance, an active device in values[4] wins over the device type the model
      // reports.
      if (values[4] is AudioDeviceTarget activeDevice)
      {
        return activeDevice.ToShortString();
      }
      return cdtState.AudioDeviceType.ToShortString();
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
