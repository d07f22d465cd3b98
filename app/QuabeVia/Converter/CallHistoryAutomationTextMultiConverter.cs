/*
 * Builds an automation text key from a call type and a direction flag, written as "CallType_"
 * followed by a direction word and a short code for the call type.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MineTra.Contracts;
using DrameNix.Common.Converters;

namespace QuabeVia.Converter
{
	/// <summary>
	/// Takes CallType and IsInbound as parameters
	/// </summary>
	public class CallHistoryAutomationTextMultiConverter : CachedMarkupExtension, IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Both values are cast directly, so values[0] must be a CallType and values[1] a bool;
			// any other input throws here.
			var callType = (CallType) values[0];
			var isInbound = (bool) values[1];
			string type;
			switch (callType)
			{
				case CallType.ShoutDown:
					type = "SD";
					break;
				case CallType.RingDown:
					type = "RD";
					break;
				case CallType.Intercom:
					type = "IC";
					break;
				case CallType.NonMulticastHoot:
					type = "NMH";
					break;
				// Call types without a short code, such as GroupBroadcast, still produce a key,
				// one that ends with the direction word alone.
				default:
					type = string.Empty;
					break;
			}
			var inbound = isInbound ? "Out" : "In";
			return $"CallType_{inbound}{type}";
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
