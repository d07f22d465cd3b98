/*
 * Describes a user for button creation, built either with a list of firm groups or with a
 * directory user record; GroupLoaded records whether Groups holds a non-null list.
 */
using System.Collections.Generic;
using DrameNix.Common.Components.GlobalSearch;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationUser
    {
        private IList<ButtonCreationFirmGroup> _groups;

        /// <summary>
        /// Groups is assigned through its property, so GroupLoaded is true whenever a non-null list
        /// is passed; User stays null with this constructor.
        /// </summary>
        public ButtonCreationUser(
            string userId,
            string firmName,
            string fullName,
            string initials, 
            string firmLocation,
            IList<ButtonCreationFirmGroup> groups)
        {
            UserId = userId;
            FirmName = firmName;
            FullName = fullName;
            Groups = groups;
            Initials = initials;
            FirmLocation = firmLocation;
        }

        /// <summary>
        /// Groups stays null and GroupLoaded false until a list is assigned later.
        /// </summary>
        public ButtonCreationUser(
            string userId,
            string firmName,
            string fullName,
            string initials,
            string firmLocation,
            DirectoryUser user)
        {
            UserId = userId;
            FirmName = firmName;
            FullName = fullName;
            Initials = initials;
            FirmLocation = firmLocation;
            User = user;
        }

        public string Initials { get; }
        public string FirmLocation { get; }
        public DirectoryUser User { get; }
        public string UserId { get; }
        public string FirmName { get; }
        public string FullName { get; }
        public bool GroupLoaded { get; private set; }
        public IList<ButtonCreationFirmGroup> Groups
        {
            get
            {
                return _groups;
            }
            // Assigning null sets GroupLoaded back to false; an empty list counts as loaded.
            set
            {
                _groups = value;
                GroupLoaded = _groups != null;
            }
        }
    }
}
