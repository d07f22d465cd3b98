/*
 * Picks the IntercomState name shown for a SIP dynamic intercom entry from registration
 * (values[0]), a hook flag (values[1]) and the active dynamic view model (values[2]).
 */
using DrameNix.Common.Converters;
using C9StateMachine;
using QuabeVia.Components.DialBoard.Button;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using C9CallTypes.Intercom;

namespace QuabeVia.Components.ContactsList.Converters
{
  public class SipDynamicMultiStateConverter : CachedMarkupExtension, IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // While any input is unset, this returns a bool false rather than a state name.
      if (values.Any(v => v == DependencyProperty.UnsetValue))
        return false;

      bool isRegistered = (bool)values[0];
      bool hasHook = (bool)values[1];
      var dynamic = values[2] as SipDynamicIntercomViewModel;

      // This test comes first, so an unregistered entry shows Offline even when a dynamic session
      // exists.
      if (!isRegistered)
        return IntercomState.Offline.ToString();

      if (!hasHook && dynamic == null)
        return IntercomState.Idle.ToString();

      if (hasHook && dynamic == null)
        return IntercomState.IRing.ToString();

      // Once a dynamic view model is present, its own State wins regardless of the hook flag.
      return dynamic.State.ToString();
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
