using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using DrameNix.Common;
using DrameNix.Common.Converters;

using QuabeVia.Components.Community.Contacts;

namespace QuabeVia.Converter
{
    /// <summary>
    /// Sizes one of the two contact search sections (local or Outlook) so both fit within the
    /// button pad height, letting a section borrow rows the other does not use.
    /// </summary>
    public class ContactSearchHeightConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any unset input returns DoNothing, because the casts below would throw on it.
            if (values.Any(x => x == DependencyProperty.UnsetValue))
            {
                return Binding.DoNothing;
            }

            var contactInfos = (IList<ContactInfoWrapper>)values[0];
            var thisSectionIsOutlookRoster = (bool)values[1];
            var sizeService = (IApplicationSizeService)values[2];

            double rowHeight = sizeService.ContactConnectionItemHeight;
            // Available height is the pad height minus the top margin, the header, one row and a
            // 5-unit gap.
            double maxHeightForAllRows = sizeService.ButtonPadHeight - sizeService.CommunityMargin.Top - sizeService.CommunityHeaderHeight - rowHeight - 5;
            // The Outlook half gives up one extra row, so with 400 available and rows of 40 the
            // local section gets Floor(200/40)=5 rows and Outlook Floor(160/40)=4.
            double maxHeightForThisRow = maxHeightForAllRows / 2 - rowHeight;

            int outlookRosterCount = contactInfos.Count(x => x.Contact.IsOutlook);
            int localRosterCount = contactInfos.Count(x => !x.Contact.IsOutlook);
            double maxLocalRosterRows = Math.Floor(maxHeightForAllRows / 2 / rowHeight);
            double maxOutlookRosterRows = Math.Floor(maxHeightForThisRow / rowHeight);

            if (!thisSectionIsOutlookRoster)
            {
                return outlookRosterCount > 0
                    ? this.CalculateSectionSize(localRosterCount, outlookRosterCount, maxLocalRosterRows, maxOutlookRosterRows, rowHeight)
                    : this.CalculateSectionSizeWhenNoOtherItems(maxHeightForAllRows, rowHeight);
            }

            // An Outlook section with no local contacts still loses one row of height, mirroring
            // the smaller Outlook half.
            return localRosterCount > 0
                ? this.CalculateSectionSize(outlookRosterCount, localRosterCount, maxOutlookRosterRows, maxLocalRosterRows, rowHeight)
                : this.CalculateSectionSizeWhenNoOtherItems(maxHeightForAllRows - rowHeight, rowHeight);
        }

        /// <summary>
        /// Calculate the height of a given section when there are no items in another section.
        /// </summary>
        /// <param name="overallMaxHeight">The maximum height allocated to this section.</param>
        /// <param name="rowHeight">The height per row.</param>
        /// <returns>The height of this section</returns>
        private double CalculateSectionSizeWhenNoOtherItems(double overallMaxHeight, double rowHeight)
        {
            // Rounds down to whole rows so no partial row is shown; for 390 and rows of 40 this
            // gives 9 rows, 360.
            return Math.Floor(overallMaxHeight / rowHeight) * rowHeight;
        }

        /// <summary>
        /// Calculate the height of a given section.
        /// </summary>
        /// <param name="thisSectionCount">The number of items in this section.</param>
        /// <param name="otherSectionCount">The number of items in the other section.</param>
        /// <param name="maxThisSectionItems">The maximum number of items that can be displayed in this section.</param>
        /// <param name="maxOtherSectionItems">The maximum number of items that can be displayed in the other section.</param>
        /// <param name="rowHeight">The height per row.</param>
        /// <returns>The height of the section.</returns>
        private double CalculateSectionSize(int thisSectionCount, int otherSectionCount, double maxThisSectionItems, double maxOtherSectionItems, double rowHeight)
        {
            // Rows the other section leaves empty are added to this one; e.g. own max 5, other max
            // 4 holding 1 gives 8 rows here.
            double maxItems = otherSectionCount < maxOtherSectionItems
                ? maxThisSectionItems + (maxOtherSectionItems - otherSectionCount)
                : maxThisSectionItems;

            // A section with fewer items than its limit is only as tall as its items.
            if (thisSectionCount < maxItems)
            {
                return thisSectionCount * rowHeight;
            }

            return maxItems * rowHeight;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
