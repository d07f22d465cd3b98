/*
 * Links a user to a neighbor user name through an AttenVal integer, with ids, first and last names
 * and a last-updated string.
 */
namespace DrameNix.Common.Components.Gateway
{
    public class NeighborArr
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string NbrUsername { get; set; }
        public int AttenVal { get; set; }
        public string LastUpdated { get; set; }
        public int UserId { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
    }
}
