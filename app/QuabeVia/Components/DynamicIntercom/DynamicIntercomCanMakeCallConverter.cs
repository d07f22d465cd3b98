/*
 * Multi-value converter that decides whether a call can be made to an intercom user.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using DrameNix.Common.DynamicIntercom;
using C9CallTypes.Intercom.Contracts.Services.UserService;

namespace QuabeVia.Components.DynamicIntercom
{
	public class DynamicIntercomCanMakeCallConverter : CachedMarkupExtension, IMultiValueConverter
	{
		/// <inheritdoc />
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
			// Requires exactly two bound values, both set. Otherwise the result is false.
			if (values == null || values.Length != 2 || values.Any((v) => v == DependencyProperty.UnsetValue)) {
				return false;
			}

			// Casting throws if the first value is not a status or the second is not a bool.
			var userStatus = (DynamicIntercomUserStatus)values[0];
			
			// The bool acts as an override. For example, true allows the call even for a Busy-like
			// status, and false leaves the decision to Idle or Available.
			return (bool)values[1] || userStatus.CanMakeOutgoingCall();
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

	public static class DynamicIntercomExtension
	{
		/// <summary>
		/// Only Idle and Available users can be called.
		/// </summary>
		public static bool CanMakeOutgoingCall(this DynamicIntercomUserStatus status) {
			return status == DynamicIntercomUserStatus.Idle || status == DynamicIntercomUserStatus.Available;
		}
	}
}
