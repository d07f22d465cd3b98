/*
 * Carries a neighbor user id with a version, used in remove, enable and disable requests.
 */
namespace QuabeVia.Components.Neighbor
{
    public class DynamicNeighborItemWithVersion
    {
        public int nbrUserId { get; set; }
        public int version { get; set; }
    }
}
