/*
 * Organization details as four settable strings: two firm ids, a firm name and a default name.
 */
#nullable enable
using System.Xml.Serialization;

namespace DrameNix.Common.Components.GlobalSearch
{
    public class DirectoryItemOrg
    {
        public string TellerexFirmId { get; set; }
        public string C9FirmId { get; set; }
        public string C9FirmName { get; set; }
        public string DefaultName { get; set; }
    }
}
