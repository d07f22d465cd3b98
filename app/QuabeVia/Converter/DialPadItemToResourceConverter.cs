/*
 * Maps a dial pad item's call type to an icon looked up by key in application resources. Values
 * that are not IDialPadItem, and call types without a case, return Binding.DoNothing so the target
 * keeps its current icon. Cloud dial tone and PBX items share one branch, which is split by the
 * item's view model type. FindResource throws if a key is missing from the resources.
 */
namespace QuabeVia.Converter
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    using C9CallTypes.CloudDialTone.Contracts;
    using C9CallTypes.Pbx.Contracts;
    using DrameNix.Common.Converters;
    using DrameNix.Common.DialPadState;
    using MineTra.Contracts;

    [ValueConversion(typeof(IDialPadItem), typeof(object))]
    public class DialPadItemToResourceConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A safe cast, so null or a foreign type reaches the DoNothing return rather than
            // throwing.
            var dialPadItem = value as IDialPadItem;
            if (dialPadItem == null)
            {
                return Binding.DoNothing;
            }

            switch (dialPadItem.CallType)
            {
                case CallType.ShoutDown:
                    return Application.Current.FindResource(@"Speaker");
                case CallType.RingDown:
                    return Application.Current.FindResource(@"Bell");
                case CallType.Intercom:
                    return Application.Current.FindResource(@"Intercom");
                case CallType.Hoot:
                    return Application.Current.FindResource(@"Hoot");
                case CallType.GroupBroadcast:
                    return Application.Current.FindResource(@"UserGroup");
                case CallType.AudioBroadcast:
                    return Application.Current.FindResource(@"SpeakerBroadcast");
                case CallType.CloudDialTone:
                case CallType.Pbx:
                    // Speed dial view models of either contract get ClickToCall2, whichever of the
                    // two call types they report. Other items of these types get ClickToCall.
                    if (dialPadItem is IPbxSpeedDialViewModel || dialPadItem is ICdtSpeedDialViewModel)
                    {
                        return Application.Current.FindResource(@"ClickToCall2");
                    }

                    return Application.Current.FindResource(@"ClickToCall");
            }

            return Binding.DoNothing;
        }

        /// <summary>
        /// Converting back returns DoNothing, so a two-way binding never writes to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Binding.DoNothing;
    }
}
