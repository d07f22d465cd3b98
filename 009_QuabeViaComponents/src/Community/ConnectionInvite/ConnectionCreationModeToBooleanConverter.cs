/*
 * Converts a ConnectionCreationMode into a boolean for WPF bindings. It yields true for every mode
 * except Invite. Converting back returns Binding.DoNothing, so the bound source is never updated
 * from the target.
 */
using DrameNix.Common.Converters;
using System;
using DalbeDex.Common.Contracts.DirectoryServices;
using System.Windows.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Markup;

namespace QuabeVia.Components.Community.ConnectionInvite
{
	public class ConnectionCreationModeToBooleanConverter : CachedMarkupExtension, IValueConverter
	{
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The unboxing cast needs a ConnectionCreationMode, so a null or other-typed value
			// throws here.
			var connectionCreationMode = (ConnectionCreationMode)value;

			return connectionCreationMode != ConnectionCreationMode.Invite;
		}

		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
