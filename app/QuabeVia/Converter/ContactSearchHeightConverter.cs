/*
 * Works out the pixel height of one part of a contact search list that is split into Outlook and
 * non-Outlook contacts, using the contacts, a connections flag and the size service, bound in that
 * order. Convert subtracts fixed chrome from the button pad height and gives each part half of
 * what is left. It then calls CalculateSectionSize, which lets one part use rows the other part
 * leaves empty, or CalculateSectionSizeWhenNoOtherItems when the other part is empty. Both helpers
 * return a row count times the row height.
 */
namespace QuabeVia.Converter
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    using DrameNix.Common;
    using DrameNix.Common.Converters;
    using QuabeVia.Components.Community.Contacts;

    public class ContactSearchHeightConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // While any bound value is still unset, Binding.DoNothing keeps the previous height
            // instead of casting an unset value.
            if (!values.Any(x => x == DependencyProperty.UnsetValue))
            {
                var contactInfo = (System.Collections.Generic.IList<ContactInfoWrapper>)values[0];
                var hasConnectionsToShow = (bool)values[1];
                var applicationSizeService = (IApplicationSizeService)values[2];
                var itemHeight = applicationSizeService.ContactConnectionItemHeight;

                // The space is the button pad height minus the top margin, the header, one item
                // row and 5 more pixels.
                var availableHeight = applicationSizeService.ButtonPadHeight - applicationSizeService.CommunityMargin.Top - applicationSizeService.CommunityHeaderHeight - itemHeight - 5;

                // This is a height, not a count: half the space minus one row.
                var maxSectionItems = availableHeight / 2 - itemHeight;

                var outlookItemsCount = contactInfo.Count(x => x.Contact.IsOutlook);
                var c9ItemsCount = contactInfo.Count(x => x.Contact.IsOutlook == false);

                // Example with availableHeight 400 and itemHeight 40: maxOutlookItems is floor(200
                // / 40) = 5, maxSectionItems is 160, and maxC9Items is floor(160 / 40) = 4.
                var maxOutlookItems = Math.Floor(availableHeight / 2 / itemHeight);
                var maxC9Items = Math.Floor(maxSectionItems / itemHeight);

                // With connections shown, the Outlook count is sized against the non-Outlook
                // count, and the empty-other case loses one more row of space.
                if (hasConnectionsToShow)
                {
                    return c9ItemsCount > 0
                            ? this.CalculateSectionSize(outlookItemsCount, c9ItemsCount, maxC9Items, maxOutlookItems, itemHeight)
                            : this.CalculateSectionSizeWhenNoOtherItems(availableHeight - itemHeight, itemHeight);
                }

                return outlookItemsCount > 0
                            ? this.CalculateSectionSize(c9ItemsCount, outlookItemsCount, maxOutlookItems, maxC9Items, itemHeight)
                            : this.CalculateSectionSizeWhenNoOtherItems(availableHeight, itemHeight);
            }

            return Binding.DoNothing;
        }

        /// <summary>
        /// Rounds down to whole rows; for example 370 / 40 gives 9 rows, so the result is 360.
        /// </summary>
        private double CalculateSectionSizeWhenNoOtherItems(double overallMaxHeight, double rowHeight) => Math.Floor(overallMaxHeight / rowHeight) * rowHeight;

        private double CalculateSectionSize(int thisSectionCount, int otherSectionCount, double maxThisSectionItems, double maxOtherSectionItems, double rowHeight)
        {
            // Unused capacity from the other part is borrowed. With maxThis 4, maxOther 5 and
            // otherCount 2, the limit is 4 + 3 = 7 rows, so 10 items give 280 and 3 items give
            // 120.
            var maxItemsForTheSection = otherSectionCount < maxOtherSectionItems
                                            ? maxThisSectionItems + (maxOtherSectionItems - otherSectionCount)
                                            : maxThisSectionItems;

            return thisSectionCount < maxItemsForTheSection
                        ? thisSectionCount * rowHeight
                        : maxItemsForTheSection * rowHeight;
        }

        /// <summary>
        /// One-way only; converting back throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
    }
}
