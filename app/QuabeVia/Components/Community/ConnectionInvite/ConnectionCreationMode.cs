/*
 * Three connection creation modes: ShoutDownOnly, RingDownOnly, or Both.
 */
namespace QuabeVia.Components.Community.ConnectionInvite
{
    public enum ConnectionCreationMode
    {
        ShoutDownOnly,
        RingDownOnly,
        Both
    }
}
