/*
 * Three statuses numbered implicitly 0, 1 and 2 in declared order, Offline first.
 */
namespace DrameNix.Common.Automation
{
    public enum CdtStatus
    {
        Offline,
        Partial,
        Online
    }
}
