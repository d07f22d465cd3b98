/*
 * Selects which report ReadCallStatistics and SafeReadCallStatistics return.
 */
namespace MineTra.Contracts
{
    public enum ReportType
    {
        Normal,
        IceOnly
    }
}
