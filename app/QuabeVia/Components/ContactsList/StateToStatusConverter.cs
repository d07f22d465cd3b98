/*
 * Turns one call or intercom state value into status text by testing its runtime type against five
 * state types in turn and passing it to the matching StatusHelper.GetStatus overload; unlike the
 * multi-value converters here, it takes no registration, recording or open-mic inputs.
 */
using System;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using QuabeVia.Converter;
using C9StateMachine;

namespace QuabeVia.Components.ContactsList
{
  public class StateToStatusConverter : CachedMarkupExtension, IValueConverter
  {
    /// <summary>
    /// Null and unrecognised state types both show as an empty string.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if(value == null)
        return string.Empty;

      // Ring-down is the only state passed the extra true flag.
      if (value is RingDownState ringState)
        return StatusHelper.GetStatus(ringState, true);


      if (value is ShoutDownState shoutState)
        return StatusHelper.GetStatus(shoutState);

      if (value is IntercomState sipIntercomState)
        return StatusHelper.GetStatus(sipIntercomState);

      if (value is HootState hootState)
        return StatusHelper.GetStatus(hootState);

      // PBX call states use the single-argument overload, so recording and open-mic flags play no
      // part here.
      if (value is CallUiStates pbxState)
        return StatusHelper.GetStatus(pbxState);

      return string.Empty;
    }

    /// <summary>
    /// Binding back to the source throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
