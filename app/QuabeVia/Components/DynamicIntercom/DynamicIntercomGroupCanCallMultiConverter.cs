/*
 * Multi-binding converter that decides whether a Dynamic Intercom group can be called. It returns
 * true only for a user list of at most 49 entries in which at least one user is selectable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using DrameNix.Common.Converters;
using DrameNix.Common.DynamicIntercom;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace QuabeVia.Components.DynamicIntercom
{
    public class DynamicIntercomGroupCanCallMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an IList of users (such as an unset value) yields null and
            // returns false.
            var users = values[0] as IList<IDynamicIntercomUser>;

            if (users == null)
            {
                return false;
            }

            // For example, 49 users with one selectable gives true, while 50 users gives false. An
            // empty list also gives false, because Any finds nothing.
            return users.Count <= 49 && users.Any(u => u.IsSelectable);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
