/*
 * Maps a call type value straight to an icon resource for an incoming call. It shows a "Signal"
 * icon for CallType.None and gives PBX and cloud dial tone calls the same click-to-call icon.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MineTra.Contracts;
using DrameNix.Common.Converters;

namespace QuabeVia.Converter
{
	[ValueConversion(typeof(CallType), typeof(object))]
	public class CallTypeToResourceConverterForIgnorableIncomingCall : CachedMarkupExtension, IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null call type is shown with the same "Signal" icon as CallType.None.
			if (value == null)
			{
				return Application.Current.FindResource("Signal");
			}

			// The value must be a boxed CallType; any other type, and any call type not listed
			// below, falls through to Binding.DoNothing, so the target keeps its current icon.
			if (value is CallType)
			{
				switch ((CallType) value)
				{
					case CallType.None:
						return Application.Current.FindResource("Signal");
					case CallType.ShoutDown:
						return Application.Current.FindResource("Speaker");
					case CallType.RingDown:
						return Application.Current.FindResource("Bell");
					case CallType.Intercom:
						return Application.Current.FindResource("Intercom");
					case CallType.GroupBroadcast:
						return Application.Current.FindResource("UserGroup");
					case CallType.NonMulticastHoot:
						return Application.Current.FindResource("Hoot");
					case CallType.AudioBroadcast:
					case CallType.TvAudio:
						return Application.Current.FindResource("SpeakerBroadcast");
					// Only a bare call type is available here, with no item to test, so PBX and
					// cloud dial tone calls share one icon.
					case CallType.Pbx:
					case CallType.CloudDialTone:
						return Application.Current.FindResource("ClickToCall");
				}
			}

			return Binding.DoNothing;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
