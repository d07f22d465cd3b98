/*
 * Multi-binding converter that returns true when any user in the bound list is a SIP dynamic user,
 * which can be bound to make the user search read-only.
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
    public class DynamicIntercomUsersToSearchReadOnlyMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        #region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var users = values[0] as IList<IDynamicIntercomUser>;
            if (users != null)
                return users.Any(u => u.IsSipDynamicUser);
            // Binding.DoNothing leaves the target property at its current value instead of writing
            // true or false.
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
