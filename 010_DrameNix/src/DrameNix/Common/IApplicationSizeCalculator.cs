/*
 * Declares how window minimum sizes are computed and how many pages fit in a given width. The
 * handset and call well state feed into the minimum width, and the page count is derived from the
 * width.
 */
using System.Windows;

namespace DrameNix.Common
{
    public interface IApplicationSizeCalculator
    {
        double ApplicationMinHeight { get; set; }
        int NumberOfPagesDisplayed { get; }
        double ApplicationMinWidth { get; }
        bool SupressWarningMessage { get; set; }
        Size Initialise(double currentWidth, double currentHeight);
        void SetPagesVisibility(double currentWidth);
        void SetupInitialSize();
        int CalculateNumberOfPagesShouldBeDisplayed(int pageCount);
        bool UpdateApplicationMinWidth(bool handsetInUse, bool showCallWell);
    }
}
