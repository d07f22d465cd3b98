/*
 * Holds one directory contact as a plain settable record: identifiers, name and username, three
 * phone numbers, a default outbound extension, a numeric preferred-phone code and a button label.
 */
namespace DalbeDex.Common.Components.Services.DirectoryServices.Dalmemex
{
    public class C9Contact
    {
        public long Id { get; set; }
        public long FirmId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Username { get; set; }
        public string MobilePhone { get; set; }
        public string OfficePhone { get; set; }
        public string HomePhone { get; set; }
        public string DefaultOutboundExtension { get; set; }
        public int PreferredPhone { get; set; }
        public string ButtonLabel { get; set; }
    }
}
