/*
 * Builds the status text for layout button selection from four bound values, in this order:
 * selected count, extension number, pagination service and CDT manager.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Converters;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.Pagination;

namespace QuabeVia.Components.DialBoard
{
    public class LayoutButtonSelectionMessageMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => Equals(v, DependencyProperty.UnsetValue)))
            {
                return Binding.DoNothing;
            }

            var selectedButtonCount = (int)values[0];
            var extensionNumber = (string)values[1];
            // With no extension the text is a count out of five, so 3 gives "3 of 5 Buttons
            // Selected", and the last two values are not read.
            if (string.IsNullOrEmpty(extensionNumber))
            {
                return $"{selectedButtonCount} of 5 Buttons Selected";
            }

            var paginationService = (IPaginationService)values[2];
            var cdtManager = (ICdtManager)values[3];

            // First throws if the CDT manager has no extension with this number. The result reads
            // like "ext (2/4) provisioned", meaning provisioned appearances over all appearances
            // of that extension.
            var cdtExtension = cdtManager.Extensions.First(p => p.ExtensionNumber == extensionNumber);

            var provisionedCdtAppearances = paginationService.ToProvisionedCdtAppearances(extensionNumber);

            return $"{extensionNumber} ({provisionedCdtAppearances}/{cdtExtension.Appearances.Count()}) provisioned";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
