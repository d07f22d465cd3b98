/*
 * Decides how search results and call buttons appear in WPF. SearchTemplateSelector maps an item's
 * type to one of three templates. The opacity and enabled converters share one rule: a connection
 * state in the second bound value decides on its own, and otherwise the item's CanMakeCall
 * decides, tested type by type. The remaining converters turn a button's hoot type and trader
 * flag, a volume, or a button state into a Visibility. Every conversion is one-way: ConvertBack
 * either throws NotSupportedException or returns Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Converters;
using DrameNix.Common.DynamicIntercom;
using DalbeDex.Common.Models;
using C9StateMachine;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.Pbx;
using C9CallTypes.AudioBroadcast;
using QuabeVia.Search;
using DrameNix.Common.Components.Gateway;
using C9CallTypes.Pbx;
using C9CallTypes.Intercom;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;

namespace QuabeVia.Search
{
    public class SearchTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ButtonTemplate { get; set; }
        public DataTemplate ContactTemplate { get; set; }
        public DataTemplate IntercomUserTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Checks run in this order, so an item that implements several of these types gets the
            // first matching template; any other item gets null.
            if (item is IPaginationItem) return ButtonTemplate;
            if (item is DynamicIntercomUser) return IntercomUserTemplate;
            if (item is ContactInfo) return ContactTemplate;
            return null;
        }
    }
}

namespace QuabeVia.Converter
{
    public class SearchItemOpacityConverter : CachedMarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Expects at least two bound values: the item first and its connection state second.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            const double disabledOpacity = 0.5;

            var obj = values[0];
            var connectionState = values[1] as IConnectionState;
            // A bound connection state overrides the item: idle gives full opacity, and any other
            // state gives 0.5.
            if (connectionState != null) return connectionState.IsConnectionStateIdle ? 1.0 : disabledOpacity;

            if (obj == null || obj == DependencyProperty.UnsetValue) return disabledOpacity;

            var group                     = obj as Group;
            var pbxDialPadViewModelBase   = obj as PbxDialPadViewModelBase;
            var cdtDialPadItem            = obj as ICdtDialPadItem;
            var dynamicIntercomSpeedDial  = obj as SipDynamicIntercomSpeedDialModel;
            var buttonViewModel           = obj as ButtonViewModel;
            var multicastClient           = obj as MulticastClient;

            // Type checks run in order, with each item's CanMakeCall choosing between 1.0 and 0.5.
            // A speed-dial model returns 1 without a check, and unknown types fall through to 0.5.
            if (group != null) return group.CanMakeCall() ? 1.0 : disabledOpacity;
            if (pbxDialPadViewModelBase != null) return pbxDialPadViewModelBase.CanMakeCall() ? 1.0 : disabledOpacity;
            if (cdtDialPadItem != null) return cdtDialPadItem.CanMakeCall() ? 1.0 : disabledOpacity;
            if (dynamicIntercomSpeedDial != null) return 1;
            if (buttonViewModel != null) return buttonViewModel.CanMakeCall() ? 1.0 : disabledOpacity;
            if (multicastClient != null) return multicastClient.CanMakeCall() ? 1.0 : disabledOpacity;
            return disabledOpacity;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
    }

    public class SearchItemEnabledConverter : CachedMarkupExtension, IMultiValueConverter
    {

        /// <summary>
        /// Follows the same order of checks as SearchItemOpacityConverter but returns a bool, so
        /// the two stay consistent only when both are changed together.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var obj = values[0];

            var connectionState = values[1] as IConnectionState;
            if (connectionState != null) return connectionState.IsConnectionStateIdle;
            
            // Null or unset means disabled, which matches the 0.5 opacity above.
            if (obj == null || obj == DependencyProperty.UnsetValue) return false;

            var group                     = obj as Group;
            var pbxDialPadViewModelBase   = obj as PbxDialPadViewModelBase;
            var cdtDialPadItem            = obj as ICdtDialPadItem;
            var dynamicIntercomSpeedDial  = obj as SipDynamicIntercomSpeedDialModel;
            var buttonViewModel           = obj as ButtonViewModel;
            var multicastClient           = obj as MulticastClient;

            if (group != null) return group.CanMakeCall();
            if (pbxDialPadViewModelBase != null) return pbxDialPadViewModelBase.CanMakeCall();
            if (cdtDialPadItem != null) return cdtDialPadItem.CanMakeCall();
            if (dynamicIntercomSpeedDial != null) return true;
            if (buttonViewModel != null) return buttonViewModel.CanMakeCall();
            if (multicastClient != null) return multicastClient.CanMakeCall();
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
    }

    public class ButtonArrDeletableVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Scans every bound value; if several ButtonArr or bool values are present, the last of
        /// each wins.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool? isVcPtt = null;
            ButtonArr buttonArr = null;
            var isTrader = false;
            foreach (object value in values)
            {
                if (value is ButtonArr)
                {
                    buttonArr = value as ButtonArr;                
                }

                if (value is bool)
                {
                    isTrader = (bool)value;
                }
            }
            if (buttonArr != null)
            {
                if (isTrader)
                {
                    isVcPtt = buttonArr.VcType != "hoot";
                }
            }
            // Visible when the trader flag is true, unless a bound ButtonArr has VcType "hoot".
            // For example, trader true with VcType "hoot" collapses, trader true with no ButtonArr
            // shows, and trader false always collapses.
            return (isVcPtt ?? isTrader) ? Visibility.Visible : Visibility.Collapsed;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) { throw new NotSupportedException(); }
    }

    [ValueConversion(typeof(int), typeof(bool))]
    public class MuteToVibilityConverter : CachedMarkupExtension, IValueConverter
    {
        public const int CutoffVolume = 1;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue) return Visibility.Collapsed;

            // The value must be a boxed int, or the cast throws; 0 or any negative volume gives
            // Visible, and 1 or above gives Collapsed.
            if ((int) value < CutoffVolume) return Visibility.Visible;
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Returns Binding.DoNothing so nothing is written back to the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { return Binding.DoNothing; }
    }

    public class ButtonStateToVisibilityConverter: CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each state type has its own hidden states: ring-down hides when offline, idle or
            // IHold; shout-down and hoot hide when Offline or Active; intercom hides when Offline
            // or Idle; any other value, including null, collapses.
            if (value is RingDownState)
            {
                var state = (RingDownState) value;
                return state.IsOffline || state.IsIdle || state.IsIHold
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }

            if (value is ShoutDownState) return (ShoutDownState) value == ShoutDownState.Offline || (ShoutDownState) value == ShoutDownState.Active 
                ? Visibility.Collapsed 
                : Visibility.Visible;

            if (value is HootState) return (HootState) value == HootState.Offline || (HootState) value == HootState.Active 
                ? Visibility.Collapsed 
                : Visibility.Visible;

            if (value is IntercomState) return (IntercomState) value == IntercomState.Offline || (IntercomState) value == IntercomState.Idle 
                ? Visibility.Collapsed 
                : Visibility.Visible;

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) { return Binding.DoNothing; }
    }
}
