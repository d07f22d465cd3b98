/*
 * Decides visibility from several bound values: the element is shown only when every bound value
 * that is an ICollection holds at least one item, and collapsed otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Converter
{
	/// <summary>
	/// Returns visible if all items implement ICollection has count greater than 0
	/// </summary>
	[ValueConversion(typeof(ICollection<ICollection>), typeof(int))]
	public class AllCollectionHaveItemsToVisibilityConverter : CachedMarkupExtension, IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// OfType drops nulls and values that aren't collections, so they never hide the
			// element; if no value is a collection at all, All is true and the result is Visible.
			return values.OfType<ICollection>().All(x => x != null && x.Count > 0) ? Visibility.Visible : Visibility.Collapsed;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
