/*
 * Holds a button board's vendor and product ids, serial number and firmware revision as plain
 * values.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class ButtonBoardInfo
    {
        public int VendorId { get; set; }
        public int ProductId { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareRevision { get; set; }
    }
}
