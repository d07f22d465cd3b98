/*
 * Plain data holder for one invite member: its user id, names and an enabled flag.
 */
namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class IntercomInviteMember
    {
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool Enabled { get; set; }
    }
}
