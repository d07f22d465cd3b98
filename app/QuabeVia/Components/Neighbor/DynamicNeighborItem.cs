/*
 * Carries the user id of a neighbor to add in a settings update.
 */
namespace QuabeVia.Components.Neighbor;

public class DynamicNeighborItem
{
    public int nbrUserId { get; set; }
}
