/*
 * Builds the status text for the button selection layout from four bound values: selected count,
 * extension number, pagination service and speed dial extension manager. Without an extension
 * number, it reports how many of 5 buttons are selected. With one, it reports how many of that
 * extension's appearances are provisioned out of its total.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using DrameNix.Common.Converters;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.ExtensionAppearances;
using QuabeVia.Components.Pagination;

namespace QuabeVia.Components.DialBoard
{
    public class LayoutButtonSelectionMessageMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Any unset binding leaves the target unchanged; otherwise, values[0] must be an int
            // and values[1] a string or null.
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            var selectedButtons = (int)values[0];
            var extensionNumber = (string)values[1];

            // For a count of 3 and no extension, the result is "3 of 5 Buttons Selected", and the
            // service and manager are not used.
            if (string.IsNullOrEmpty(extensionNumber))
            {
                return $"{selectedButtons} of 5 Buttons Selected";
            }

            var paginationService = (IPaginationService)values[2];
            var manager = (ISpeedDialExtensionManager<ICdtSpeedDialViewModel, ICdtExtensionViewModel>)values[3];

            // The manager must hold an extension with this number, or First throws; each extension
            // must implement IAppearanceExtension for the cast.
            var cdtExtension = manager.Extensions.First(p =>
                ((IAppearanceExtension<ICdtExtensionAppearanceModel>)p).ExtensionNumber == extensionNumber);

            var provisionedAppearances = paginationService.ToProvisionedCdtAppearances(extensionNumber);

            // Extension "200" with 3 provisioned out of 5 appearances gives "200 (3/5)
            // provisioned".
            return $"{extensionNumber} ({provisionedAppearances}/{((IAppearanceExtension<ICdtExtensionAppearanceModel>)cdtExtension).Appearances.Count()}) provisioned";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotSupportedException();
        }
    }
}
