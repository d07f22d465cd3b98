/*
 * Declares one method that logs a KPI and takes a latching flag.
 */
namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public interface INonMulticastHootCallButton
    {
        void LogNonMulticastHootMomentaryOrLatchingKpi(bool isLatching);
    }
}
