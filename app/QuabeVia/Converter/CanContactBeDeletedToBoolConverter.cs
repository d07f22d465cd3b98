/*
 * Reports whether a wrapped contact may be deleted: only an owned wrapper with a non-null contact
 * that is neither firm-shared nor shared to any group or user yields true.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DrameNix.Common.Converters;
using QuabeVia.Components.Community.Contacts;

namespace QuabeVia.Converter
{
	[ValueConversion(typeof (ContactInfoWrapper), typeof (bool))]
	public class CanContactBeDeletedToBoolConverter : CachedMarkupExtension, IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var wrapper = (value as ContactInfoWrapper);
			if (wrapper == null)
			{
				return false;
			}

			// A null share list makes the null-conditional count compare unequal to 0, so a
			// contact with a null group or user list is treated as not deletable.
			if (wrapper.IsOwned && wrapper.Contact != null
			    && !wrapper.Contact.FirmShared
			    && wrapper.Contact.SharedToGroups?.Count == 0
			    && wrapper.Contact.SharedToUsers?.Count == 0)
			{
				return true;
			}

			return false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
