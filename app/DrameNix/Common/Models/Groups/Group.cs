/*
 * Mutable group record with contact, address, firm and community details. Street is derived from
 * the two street lines, and ToString shows only the group name. The static AsVisibleGroup forwards
 * to the private instance conversion, which copies only the id, name, community id and name, and
 * city into a VisibleGroup.
 */
using System;
using DrameNix.Common.Community;

namespace DrameNix.Common.Models.Groups
{
    public class Group
    {
        // Defaults
        public Group()
        {
        }

        // Setters
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public string Description { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        /// <summary>
        /// Read-only. Street2 is shown only when Street1 is present: "1 Main" and "Suite 4" give "1
        /// Main, Suite 4"; "1 Main" with no Street2 gives "1 Main"; an empty Street1 gives "" even
        /// if Street2 is set.
        /// </summary>
        public string Street {
            get
            {
                if (!string.IsNullOrEmpty(Street1))
                {
                    return !string.IsNullOrEmpty(Street2) ? $"{Street1}, {Street2}" : Street1;
                }

                // Returns an empty string, not null, when there is no first street line.
                return "";
            }
        }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
        public string Website { get; set; }
        public int AddressVisible { get; set; }
        public DateTime CreatedOn { get; set; }
        public int FirmId { get; set; }
        public string FirmName { get; set; }
        public int CommunityId { get; set; }
        public string CommunityName { get; set; }
        public int Dfault { get; set; }

        public override string ToString()
        {
            // Returns null when GroupName was never set.
            return GroupName;
        }

        private VisibleGroup AsVisibleGroup()
        {
            return new VisibleGroup
            {
                Id = GroupId,
                GroupName = GroupName,
                CommunityId = CommunityId,
                CommunityName = CommunityName,
                City = City
            };
        }

        /// <summary>
        /// GroupId becomes the VisibleGroup's Id. A null group throws NullReferenceException.
        /// </summary>
        public static VisibleGroup AsVisibleGroup(Group group)
        {
            return group.AsVisibleGroup();
        }
    }
}
