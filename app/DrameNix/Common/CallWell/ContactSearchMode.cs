/*
 * Contact search sources: Dalmemex, Outlook, or both together.
 */
namespace DrameNix.Common.CallWell
{
    public enum ContactSearchMode
    {
        Both,
        Dalmemex,
        Outlook
    }
}
