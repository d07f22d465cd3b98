/*
 * Turns a MultiSelectComboBox selection into summary text for a multi-binding. It shows the
 * select-all text when AllSelected is true and "Nothing Selected" when it is false; in the mixed
 * state it shows the single item's ToString, or a count such as "3 Types".
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace DrameNix.Common.Controls.MultiSelectComboBox
{
    public class MultiSelectComboSelectedItemsConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
                return Binding.DoNothing;

            // Any unset binding value, or a count other than four, yields DoNothing, so the target
            // keeps its current text.
            if (values.Any(v => v == DependencyProperty.UnsetValue) || values.Length != 4)
                return Binding.DoNothing;

            var selectedItems = (IList)values[0];
            var count = selectedItems.Count;
            var allSelected = (bool?) values[2];
            var selectAllText = (string) values[3];

            if (allSelected == true)
                return selectAllText;

            if (allSelected == false)
                return "Nothing Selected";

            // Only reached in the mixed state, so a count of one means exactly one entry is
            // ticked.
            if (count == 1)
                return selectedItems[0].ToString();

            return $"{selectedItems.Count} Types";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
