/*
 * Picks the application-wide icon resource for a dial-pad item from its call type. For PBX and
 * cloud dial tone items it refines the choice by the concrete view model type the item implements.
 * Items and call types it doesn't handle leave the target unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.Pbx.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Converters;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Converter
{
	[ValueConversion(typeof(CallType), typeof(object))]
	public class CallTypeToResourceConverter : CachedMarkupExtension, IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The bound value is the whole dial-pad item rather than a bare CallType, because the
			// PBX and cloud dial tone cases also test the item's type.
			var item = value as IDialPadItem;
			if (item == null)
			{
				return Binding.DoNothing;
			}

			switch (item.CallType)
			{
				case CallType.ShoutDown:
					// FindResource throws when the key is missing from the application's
					// resources, so every key used here must be defined there.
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
				case CallType.Pbx:
					// The extension appearance test runs first, so an item that implements both
					// PBX interfaces gets "ClickToCall"; any PBX item that implements neither
					// interface falls back to "ClickToCall2".
					if (value is IPbxExtensionAppearanceViewModel)
					{
						return Application.Current.FindResource("ClickToCall");
					}

					if (value is IPbxSpeedDialViewModel)
					{
						return Application.Current.FindResource("Dialpad");
					}
					return Application.Current.FindResource("ClickToCall2");
				case CallType.CloudDialTone:
					// Only cloud dial tone extension appearances get the click-to-call icon; every
					// other cloud dial tone item shows the dial pad.
					if (value is ICdtExtensionAppearanceModel)
					{
						return Application.Current.FindResource("ClickToCall");
					}
					return Application.Current.FindResource("Dialpad");
				default:
					return Binding.DoNothing;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Returning Binding.DoNothing keeps a two-way binding from writing anything back to
			// the source.
			return Binding.DoNothing;
		}
	}
}
