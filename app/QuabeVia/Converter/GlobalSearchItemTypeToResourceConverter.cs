/*
 * Maps a global search result type to the application-wide icon resource used for it. Several
 * types share one icon: for example, both ring-down types use "Speaker", and both the cloud dial
 * tone contact and the button board use "SlimAdd".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using QuabeVia.Components.GlobalSearch;

namespace QuabeVia.Converter
{
	public class GlobalSearchItemTypeToResourceConverter : CachedMarkupExtension, IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Any value that is not a GlobalSearchItemType, null included, leaves the target
			// unchanged through Binding.DoNothing, and so does any enum value without a case
			// below.
			if (value is GlobalSearchItemType)
			{
				switch ((GlobalSearchItemType) value)
				{
					case GlobalSearchItemType.RingDownChannel:
						return Application.Current.FindResource("Speaker");
					case GlobalSearchItemType.RingDownContact:
						return Application.Current.FindResource("Speaker");
					case GlobalSearchItemType.AudioBroadcastChannel:
						return Application.Current.FindResource("Bell");	
					case GlobalSearchItemType.IntercomContact:
						return Application.Current.FindResource("Intercom");
					case GlobalSearchItemType.GroupBroadcastContact:
						return Application.Current.FindResource("UserGroup");
					case GlobalSearchItemType.NoMessageHootChannel:
						return Application.Current.FindResource("Hoot");
					case GlobalSearchItemType.AnnounceContact:
						return Application.Current.FindResource("SpeakerBroadcast");
					case GlobalSearchItemType.PbxContact:
						return Application.Current.FindResource("ClickToCall");
					case GlobalSearchItemType.CloudDialToneContact:
						return Application.Current.FindResource("SlimAdd");
					case GlobalSearchItemType.CloudDialToneSpeedDial:
						return Application.Current.FindResource("Dialpad");
					case GlobalSearchItemType.ButtonBoard:
						return Application.Current.FindResource("SlimAdd");
					default:
						return Binding.DoNothing;
				} 
			}
			return Binding.DoNothing;
		}

		/// <summary>
		/// ConvertBack never updates the source, so the binding is in effect one-way.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
