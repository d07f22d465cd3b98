/*
 * Maps a CallUiStates value plus recording (values[1]) and open-mic (values[2]) flags to a status
 * through StatusHelper.GetStatus.
 */
using System;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using QuabeVia.Converter;

namespace QuabeVia.Components.ContactsList
{
  public class PbxStateToStatusConverter : CachedMarkupExtension, IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // With no state bound yet, the entry shows Idle with both flags false.
      if (values[0] == DependencyProperty.UnsetValue)
        return StatusHelper.GetStatus(CallUiStates.Idle, false, false);

      // An unset flag counts as false. A set value is cast straight to bool.
      var isRecording = values[1] != DependencyProperty.UnsetValue && (bool)values[1];
      var isOpenMic = values[2] != DependencyProperty.UnsetValue && (bool)values[2];

      if (values[0] is CallUiStates state)
      {
        return StatusHelper.GetStatus(state, isRecording, isOpenMic);
      }

      return Binding.DoNothing;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
