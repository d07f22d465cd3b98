/*
 * Declares the size modes and the calculator contract behind application sizing. Each
 * ApplicationSizeMode member has an explicit value. ManualNormal shares Standard's value 0, so the
 * two compare equal, and turning 0 back into text can yield either name.
 */
using System.Windows;

namespace DrameNix.Common{
    public enum ApplicationSizeMode{
        Standard = 0,
        Settings = 1,
        Maximized = 2,
        MaximizedSettings = 3,

        // Added from the callers: the standard size the user set by hand.
        ManualNormal = Standard
    }

    public interface IApplicationSizeCalculator{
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
