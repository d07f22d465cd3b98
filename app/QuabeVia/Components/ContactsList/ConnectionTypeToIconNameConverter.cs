/*
 * Builds an icon resource name of the form "connection_[muted_]icon" from the view model type in
 * values[0] and an int in values[1].
 */
using DrameNix.Common.Converters;
using DrameNix.Common.Models;
using QuabeVia.Components.DialBoard.Button;
using System;
using System.Windows.Data;
using C9CallTypes.Intercom;
using C9CallTypes.RingDown;
using C9CallTypes.ShoutDown;

namespace QuabeVia.Components.ContactsList
{
  public class ConnectionTypeToIconNameConverter : CachedMarkupExtension, IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      string type;
      // An int below 1 adds "muted_", and a non-int adds nothing. For example, 0 with a
      // RingDownViewModel gives "ringdown_muted_icon".
      if (values[1] is int v)
      {
        type = (v < 1) ? "muted_" : string.Empty;
      }
      else
      {
        type = string.Empty;
      }

      var connection = "unknown";
      if (values[0] is RingDownViewModel)
      {
        connection = "ringdown";
      }

      if (values[0] is ShoutDownViewModel)
      {
        connection = "shoutdown";
      }

      if (values[0] is IntercomViewModel)
      {
        connection = "intercom";
      }

      // These are separate ifs, not else-ifs, so a later match overrides an earlier one, and
      // IMulticastClient takes priority over the rest.
      if (values[0] is IMulticastClient) 
      {
        connection = "audiobroadcast";
      }
      // An unmatched type yields "unknown_icon" or "unknown_muted_icon".
      return connection + "_" + type + "icon";
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
