/*
 * Turns a CdtState, an open-mic flag and registration flags into a status through
 * StatusHelper.GetStatus. values[0] is the state and values[1] is open mic. values[2] is read only
 * when the state is unset, and values[3] is an optional registration flag.
 */
using System;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using C9StateMachine;
using QuabeVia.Converter;

namespace QuabeVia.Components.ContactsList
{
  public class CdtStateToStatusConverter : CachedMarkupExtension, IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // With no state yet, values[2] alone chooses between Offline and Idle, and open mic is
      // passed as false.
      if (values[0] == DependencyProperty.UnsetValue)
      {
        var isRegistered = values[2] != DependencyProperty.UnsetValue && (bool)values[2];

        if (!isRegistered)
        {
          return StatusHelper.GetStatus(CdtState.Offline, false, true);
        }
        return StatusHelper.GetStatus(CdtState.Idle, false, true);
      }

      if (values[0] is CdtState state)
      {
        var isRegistered = true;

        if (values.Length > 3)
        {
          // Only a fourth binding can mark the entry unregistered. A null or non-bool value there
          // counts as registered.
          isRegistered = (values[3] as bool?).GetValueOrDefault(true);
        }

        var isOpenMic = values[1] != DependencyProperty.UnsetValue && (bool)values[1];

        return StatusHelper.GetStatus(state, isOpenMic, isRegistered);
      }

      return Binding.DoNothing;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
