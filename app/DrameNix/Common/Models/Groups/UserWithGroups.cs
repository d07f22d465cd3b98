/*
 * User identity and one group name, held as public mutable fields rather than properties.
 */
namespace DrameNix.Common.Models.Groups
{
    public class UserWithGroups
    {
        public int UserId;
        public string FirstName;
        public string LastName;
        public string Username;
        public string Email;
        public string GroupName;

        public UserWithGroups()
        {
        }
    }
}
