/*
 * Carries an update to an existing contact, identified by Id, covering only names, phone numbers
 * and the preferred phone; there are no sharing or speed-dial fields.
 */
using System;

namespace DrameNix.Common.Models
{
    public record ContactPutDto
    {
        public Int64 Id { get; set; }
        /// <summary>
        /// Initializers keep the string fields non-null on a new instance.
        /// </summary>
        public string FirstName { get; set; } = string.Empty;
        public string LastName { get; set; } = string.Empty;
        public string MobilePhone { get; set; } = string.Empty;
        public string OfficePhone { get; set; } = string.Empty;
        public string HomePhone { get; set; } = string.Empty;
        public int PreferredPhone { get; set; }
        public int DataVersion { get; set; }
    }
}
