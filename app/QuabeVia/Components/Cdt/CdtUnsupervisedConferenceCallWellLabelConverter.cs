/*
 * A one-way multi-binding converter that builds a call well label. It takes the label in
 * values[0], the line appearance models in values[1] and the primary extension number in
 * values[2]. Any unset input gives an empty string.
 */
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.Converters;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Components.Cdt
{
    public class CdtUnsupervisedConferenceCallWellLabelConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
                return string.Empty;

            var label = (string)values[0];
            var lines = (System.Collections.Generic.IList<ICdtExtensionAppearanceModel>)values[1];
            if (lines != null && lines.Any())
            {
                var primaryExtensionNumber = values[2].ToString();

                // For example, with lines on extensions 100 and 200 and primary extension 100, the
                // label becomes "multi"; if every line is on extension 100, the original label is
                // kept.
                if (lines.Any(l => l.ExtensionViewModel.ExtensionNumber != primaryExtensionNumber))
                {
                    label = "multi";
                }
            }
            return label;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
