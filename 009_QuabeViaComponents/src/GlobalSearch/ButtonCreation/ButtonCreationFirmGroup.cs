/*
 * Holds one firm group as the button-creation flow uses it: id, name, location, initials, firm and
 * the ids of its people, all fixed at construction. Member names are filled in later through
 * Users, and UserLoaded records whether they have been set.
 */
using System.Collections.Generic;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationFirmGroup
    {
        private IList<string> _users;

        public ButtonCreationFirmGroup(string groupId, string groupName, string location, string initials, string firmName, string firmId, IList<string> peopleIds, bool isInternal)
        {
            GroupId = groupId;
            GroupName = groupName;
            Location = location;
            Initials = initials;
            FirmName = firmName;
            FirmId = firmId;
            PeopleIds = peopleIds;
            IsInternal = isInternal;
        }

        public string GroupId { get; }
        public string GroupName { get; }
        public string Location { get; }
        public string Initials { get; }
        public string FirmName { get; }
        public string FirmId { get; }
        public IList<string> PeopleIds { get; }
        public bool UserLoaded { get; private set; }

        public bool IsInternal { get; }
        public IList<string> Users
        {
            get { return _users; }
            set
            {
                // Assigning null marks the members as not loaded again; an empty list counts as
                // loaded, so the member lookup step is skipped.
                _users = value;
                UserLoaded = _users != null;
            }
        }
    }
}
