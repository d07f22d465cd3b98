/*
 * Describes a user in the button-creation flow: identity, firm, location and initials, plus the
 * groups they belong to. One constructor takes the groups directly; the other takes the search
 * record instead and leaves the groups unset, to be filled in through Groups later.
 */
using System.Collections.Generic;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationUser
    {
        private IList<ButtonCreationFirmGroup> _groups;

        public ButtonCreationUser(string userId, string firmName, string fullName, string initials, string firmLocation, IList<ButtonCreationFirmGroup> groups)
        {
            UserId = userId;
            FirmName = firmName;
            FullName = fullName;
            // Going through the setter means a non-null list marks the user as loaded at once.
            Groups = groups;
            Initials = initials;
            FirmLocation = firmLocation;
        }

        public ButtonCreationUser(string userId, string firmName, string fullName, string initials, string firmLocation, CommunitySearchModels.CommunityUserDto userDto)
        {
            UserId = userId;
            FirmName = firmName;
            FullName = fullName;
            Initials = initials;
            FirmLocation = firmLocation;

            UserDto = userDto;
        }

        public string Initials { get; }
        public string FirmLocation { get; }
        public CommunitySearchModels.CommunityUserDto UserDto { get; }
        public string UserId { get; }
        public string FirmName { get; }
        public string FullName { get; }

        public bool GroupLoaded { get; private set; }

        public IList<ButtonCreationFirmGroup> Groups
        {
            get { return _groups; }
            set
            {
                _groups = value;
                // Setting null clears the loaded flag; an empty list still counts as loaded.
                GroupLoaded = _groups != null;
            }
        }
    }
}
