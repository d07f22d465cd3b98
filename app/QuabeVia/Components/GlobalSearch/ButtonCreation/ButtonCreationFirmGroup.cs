/*
 * Holds one group as offered for button creation: its id, name, location, initials, firm, member
 * ids and whether it belongs to the current user's firm. All values are fixed at construction
 * except Users, which starts as an empty list and is replaced with display names by the
 * member-loading step.
 */
using System.Collections.Generic;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationFirmGroup
    {
        public ButtonCreationFirmGroup(string groupId,
                                       string groupName,
                                       string location,
                                       string initials,
                                       string firmName,
                                       string firmId,
                                       IList<string> peopleIds,
                                       bool isInternal)
        {
            GroupId = groupId;
            GroupName = groupName;
            Location = location;
            Initials = initials;
            FirmName = firmName;
            FirmId = firmId;
            PeopleIds = peopleIds;
            IsInternal = isInternal;
            // Users starts empty rather than null, so an empty group still has a usable list.
            Users = new List<string>();
        }

        public string GroupId { get; }

        public string GroupName { get; }

        public string Location { get; }

        public string Initials { get; }

        public string FirmName { get; }

        public string FirmId { get; }

        public IList<string> PeopleIds { get; }

        public bool IsInternal { get; }

        public IList<string> Users { get; set; }
    }
}
