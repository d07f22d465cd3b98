/*
 * Request states of a connection, where NotRequested is the default zero value.
 */
namespace DrameNix.Common.DialPadState
{
    public enum ConnectionState
    {
        NotRequested,

        Pending,

        Approved,

        Denied
    }
}
