/*
 * Builds an automation text key for a call history entry from its call type and direction. The key
 * is "CallType_", then "Out" or "In", then a short suffix chosen per call type.
 */
using MineTra.Contracts;
using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuabeVia.Converter
{
    public class CallHistoryAutomationTextMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            // Both values are cast directly, so the binding must supply a CallType first and a
            // bool second.
            var callType = (CallType)values[0];
            var callDirectionIsOutbound = (bool)values[1];
            string spDialset;
            // Call types without a listed case get an empty suffix. An inbound extension call
            // yields "CallType_In", and an outbound intercom call yields "CallType_OutIC".
            switch (callType)
            {
                case CallType.BroadcastLocal:
                    spDialset = "SD";
                    break;
                case CallType.BellRinger:
                    spDialset = "RD";
                    break;
                case CallType.Intercom:
                    spDialset = "IC";
                    break;
                case CallType.Hoot:
                    spDialset = "NMH";
                    break;
                default:
                    spDialset = string.Empty;
                    break;
            }

            string parameterString = callDirectionIsOutbound ? "Out" : "In";
            
            return "CallType_" + parameterString + spDialset;
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
