/*
 * Multi-value converter that decides whether users from a group can be added to an existing call
 * list.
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

namespace QuabeVia.Components.DynamicIntercom {
	public class DynamicIntercomGroupCanAddToCallMultiConverter : CachedMarkupExtension, IMultiValueConverter {

		/// <inheritdoc />
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {

			// When either value is not a user list, Binding.DoNothing leaves the target value
			// unchanged.
			if (values[0] is IList<IDynamicIntercomUser> users && values[1] is IList<IDynamicIntercomUser> list) {

				// If any group user is a SIP dynamic user, adding is allowed only while the second
				// list is empty.
				if (users.Any(u=>u.IsSipDynamicUser)) {
					return !list.Any();
				}

				// Otherwise the group must have 49 users or fewer, and at least one selectable
				// user must be absent, by name, from the second list. Any SIP dynamic user in that
				// list blocks adding.
				return users.Count <= 49 && users.Any(u => u.IsSelectable && list.All(utc => (!utc.IsSipDynamicUser && utc.UserName != u.UserName)));
			}

			return Binding.DoNothing;
		}

		/// <inheritdoc />
		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
			throw new NotSupportedException();
		}

	}
}
