/*
 * Decides whether a ring-down recording setting may be edited, from a bool in values[0] and a
 * RingDownState in values[1].
 */
using DrameNix.Common.Converters;
using C9StateMachine;
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuabeVia.Converter
{
  [ValueConversion(typeof(RingDownState), typeof(bool))]    
  public class RingdownStateToRecordingEditableMultiConverter : CachedMarkupExtension, IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      bool isRangeToDescription;
      if (values[0] is bool)
      {
        isRangeToDescription = (bool)values[0];
      }
      else
      {
        return Binding.DoNothing;
      }
   
      // A true first flag disables editing before the state is read.
      if (isRangeToDescription)
      {
        return false;
      }
      // A missing or non-RingDownState value leaves the target unchanged.
      if (values[1] is RingDownState state)
      {
        // Editing is allowed in every state except Offline, PRing, GRing and IRing.
        return !state.IsOffline && !state.IsPRing && !state.IsGRing && !state.IsIRing;
      }
      else
      {
        return Binding.DoNothing;
      }
      
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
