/*
 * Plain data object holding a user's numeric id, user name, enabled flag, first name and last
 * name, with no behaviour.
 */
namespace QuabeVia.Components.Neighbor
{
    public class DynamicNeighborUserDto
    {
        public int Id { get; set; }
        public string UserName { get; set; }
        public bool Enabled { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}
