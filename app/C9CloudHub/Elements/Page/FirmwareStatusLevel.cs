/*
 * Firmware status severity; members take 0 to 3 in declared order, None lowest.
 */
namespace C9CloudHub.Elements.Page
{
    public enum FirmwareStatusLevel
    {
        None,
        Info,
        Warning,
        Alert
    }
}
