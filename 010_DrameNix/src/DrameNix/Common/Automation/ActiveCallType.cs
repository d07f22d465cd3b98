/*
 * Enumerates the two active call kinds, Cdt and Pbx, that automation code uses.
 */
namespace DrameNix.Common.Automation
{
    public enum ActiveCallType
    {
        Cdt,
        Pbx
    }
}
