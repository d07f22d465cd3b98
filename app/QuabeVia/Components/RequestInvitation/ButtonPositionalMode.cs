/*
 * The kind of item a button is placed for: Connection, Invitation, Contact or Extension.
 */
namespace QuabeVia.Components.RequestInvitation
{
    public enum ButtonPositionalMode
    {
        Connection,
        Invitation,
        Contact,
        Extension
    }
}
