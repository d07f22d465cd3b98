using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Wpf.Community;
using MineTra.Contracts;
using DrameNix.Common.Converters;
using DrameNix.Common.Models.Groups;
using C9StateMachine;

namespace C9CallTypes.Intercom.Wpf.Converters
{
    /// <summary>
    /// Determines whether the given groups can be added to a SIP Dynamic call (should only be multiple non-sip dynamic groups)
    /// </summary>
    public class DynamicIntercomGroupCanAddToCallMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        /// <summary>
        /// Expects values[0] as the candidate groups and values[1] as the users already in the
        /// call; any other shapes leave the target unchanged.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A SIP dynamic group can only be added to an empty call, so one SIP dynamic entry
            // among the groups overrides the normal rule.
            if (values[0] is IList<IDynamicIntercomUser> groups && values[1] is IList<IDynamicIntercomUser> usersForCall)
            {
                // if any are sip dynamic users they get special treatment
                if (groups.Any(u => u.IsSipDynamicUser))
                {
                    // only enable if there are NO users in the call already
                    return !usersForCall.Any();
                }

                // enable when the group fits and has a selectable user that is not in the call yet
                return groups.Count <= 49 &&
                       groups.Any(u => u.IsSelectable && usersForCall.All(utc => !utc.IsSipDynamicUser && utc.UserName != u.UserName));
            }

            // Returned while either binding is not yet a user list, so the target keeps its last
            // value instead of being forced to false.
            return System.Windows.Data.Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// IsReadOnly binding
    /// </summary>
    public class DynamicIntercomUsersToSearchReadOnlyMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Search is read-only as soon as any SIP dynamic user is present.
            if (values[0] is IList<IDynamicIntercomUser> users)
            {
                return users.Any(u => u.IsSipDynamicUser);
            }

            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Converts users to string 'Users ({CurrentUserCount}/{MaximumParticipants})'
    /// </summary>
    public class DynamicIntercomUsersToCountTextMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The count includes the local user, so an empty list shows "Users (1/50)"; three
            // users show "Users (4/50)", and 49 users reach the 50 limit.
            var maximumUsers = 50;
            if (values[0] is IList<IDynamicIntercomUser> users)
            {
                if (users.Any(u => u.IsSipDynamicUser))
                {
                    // A SIP dynamic call is limited to the local user plus one other, so one such
                    // user shows "Users (2/2)".
                    maximumUsers = 2;
                }

                return $"Users ({users.Count + 1}/{maximumUsers})";
            }

            // Same text an empty list would produce while the binding has no list yet.
            return "Users (1/50)";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Determines whether the given group can be called - enable when it fits the call and has at least one selectable user id
    /// </summary>
    public class DynamicIntercomGroupCanCallMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an IList of users (such as UnsetValue) yields null and returns
            // false.
            var users = values[0] as IList<IDynamicIntercomUser>;
            if (users == null)
            {
                return false;
            }

            // At most 49 others fit with the local user in a 50-party call, and at least one user
            // must be selectable.
            return users.Count <= 49 &&
                   users.Any(u => u.IsSelectable);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Sip Dynamic device converter - prefers selected device if it is completed connected
    /// </summary>
    public class SipDynamicDeviceMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[2] is the current device and must be set; values[0] and values[1] may be
            // UnsetValue and are tried first in that order.
            if (values == null || !values.Any() || values[2] == System.Windows.DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            var currentDevice = (AudioDeviceTarget)values[2];
            if (values[0] == System.Windows.DependencyProperty.UnsetValue)
            {
                // Precedence is values[0], then values[1], then the current device, so with only
                // values[2] set the current device's short string is shown.
                return values[1] == System.Windows.DependencyProperty.UnsetValue ? currentDevice.ToShortString() : ((AudioDeviceTarget)values[1]).ToShortString();
            }

            return ((AudioDeviceTarget)values[0]).ToShortString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Sip Intercom current device checked - prefers selected device in editing mode, falls back to the current device
    /// </summary>
    public class SipIntercomDeviceCheckedConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || !values.Any() || values[2] == System.Windows.DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            // The ConverterParameter must be the AudioDeviceTarget this check box stands for; it
            // is compared with the same precedence as the device text converter.
            var device = (AudioDeviceTarget)parameter;
            var currentDevice = (AudioDeviceTarget)values[2];
            if (values[0] == System.Windows.DependencyProperty.UnsetValue)
            {
                return values[1] == System.Windows.DependencyProperty.UnsetValue ? currentDevice == device : (AudioDeviceTarget)values[1] == device;
            }

            return (AudioDeviceTarget)values[0] == device;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Convert IsFeSipDevice, IsControlsEnabled and state to the correct subscription state.
    /// </summary>
    public class SipDynamicMultiStateConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns a bool here but state name strings below, so bindings must tolerate both
            // while values are unresolved.
            if (values.Any(v => v == System.Windows.DependencyProperty.UnsetValue))
            {
                return false;
            }

            var isFeSipDevice = (bool)values[0];
            var isControlsEnabled = (bool)values[1];
            var sipDynamicIntercomViewModel = values[2] as SipDynamicIntercomViewModel;

            // Without a SIP device the state is always Offline, whatever the other inputs say.
            if (!isFeSipDevice)
            {
                return IntercomState.Offline.ToString();
            }

            // With no view model, enabled controls show IRing and disabled controls show Idle;
            // only an existing view model supplies its own State.
            if (!isControlsEnabled && sipDynamicIntercomViewModel == null)
            {
                return IntercomState.Idle.ToString();
            }

            if (isControlsEnabled && sipDynamicIntercomViewModel == null)
            {
                return IntercomState.IRing.ToString();
            }

            return sipDynamicIntercomViewModel.State.ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
