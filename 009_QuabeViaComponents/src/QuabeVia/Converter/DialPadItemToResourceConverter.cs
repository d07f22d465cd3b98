/*
 * Maps a dial pad item to an icon resource chosen by its call type, looked up by key in the
 * application resources. Live dialer and missed call items share one pair of icons and pick
 * between them by the item's view model type.
 */
using System;
using System.Windows;
using System.Windows.Data;

using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Converters;
using DrameNix.Common.DialPadState;

using QuabeVia.Components.Cdt;
using QuabeVia.Components.Pbx;

namespace QuabeVia.Converter
{
    [ValueConversion(typeof(IDialPadItem), typeof(object))]
    public class DialPadItemToResourceConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or one that is not an IDialPadItem returns Binding.DoNothing, so the
            // target keeps its previous icon.
            var item = value as IDialPadItem;
            if (item == null)
            {
                return Binding.DoNothing;
            }

            // Call types not listed in this switch fall through to the Binding.DoNothing at the
            // end.
            switch (((ICallType)item).CallType)
            {
                case CallType.Voice: return Application.Current.FindResource("Speaker");
                case CallType.Ring: return Application.Current.FindResource("Bell");
                case CallType.Inc: return Application.Current.FindResource("Intercom");
                case CallType.Paging: return Application.Current.FindResource("Hoot");
                case CallType.Group: return Application.Current.FindResource("UserGroup");
                case CallType.Broadcast: return Application.Current.FindResource("SpeakerBroadcast");

                case CallType.LiveDialer:
                case CallType.MissedCall:
                    // PBX and CDT speed dial view models get the ClickToCall2 icon, and every
                    // other item gets ClickToCall.
                    return item is IPbxSpeedDialViewModel || item is ICdtSpeedDialViewModel
                        ? Application.Current.FindResource("ClickToCall2")
                        : Application.Current.FindResource("ClickToCall");
            }

            return Binding.DoNothing;
        }

        /// <summary>
        /// An icon cannot be mapped back to an item, so the source is left untouched.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
