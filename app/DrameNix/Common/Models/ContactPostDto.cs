/*
 * Carries the fields needed to create a contact: names, three phone numbers, a preferred-phone
 * number, sharing targets and speed-dial button settings. The constructor gives every string and
 * list a non-null starting value.
 */
using System;
using System.Collections.Generic;

namespace DrameNix.Common.Models
{
    public record ContactPostDto
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobilePhone { get; set; }
        public string OfficePhone { get; set; }
        public string HomePhone { get; set; }
        public int PreferredPhone { get; set; }
        public List<Int64> SharedUserIds { get; set; }
        public List<Int64> SharedGroupIds { get; set; }
        public bool FirmShared { get; set; }
        public string DefaultOutboundExtension { get; set; }
        public bool AlwaysBoxOn { get; set; }
        public List<string> BoxOnGroupBroadcasts { get; set; }
        public string ButtonLabel { get; set; }
        /// <summary>
        /// Strings start empty and lists start as new empty lists, so callers can add ids or
        /// broadcasts without a null check; PreferredPhone stays 0 and both bools false unless set.
        /// </summary>
        public ContactPostDto()
        {
            FirstName = string.Empty;
            LastName = string.Empty;
            MobilePhone = string.Empty;
            OfficePhone = string.Empty;
            HomePhone = string.Empty;
            SharedUserIds = new List<Int64>();
            SharedGroupIds = new List<Int64>();
            DefaultOutboundExtension = string.Empty;
            BoxOnGroupBroadcasts = new List<string>();
            ButtonLabel = string.Empty;
        }
    }
}
