/*
 * Turns a multi-binding's first value, a list of intercom users, into a Visibility: Visible when
 * any user is a SIP dynamic user, otherwise Collapsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using DrameNix.Common.DynamicIntercom;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace QuabeVia.Components.DynamicIntercom
{
    public class IsSipDynamicUserToVisibilityConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or non-list value falls through to Collapsed.
            var users = values[0] as IList<IDynamicIntercomUser>;

            if (users != null)
            {
                // An empty list has no SIP dynamic user, so it collapses too.
                if (users.Any(u => u.IsSipDynamicUser))
                {
                    return Visibility.Visible;
                }
            }

            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The binding can only be one-way, because any update from the target ends here with
            // this exception.
            throw new NotSupportedException();
        }
    }
}
