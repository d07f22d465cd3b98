/*
 * Lists three client states, numbered zero to two in declaration order.
 */
namespace MineTra.Contracts
{
    public enum ActiveClientState
    {
        Active,
        Passsive,
        Preactive
    }
}
