/*
 * Names the two CDT box states, used for self and peer in ICdtDialPadItem.
 */
namespace QuabeVia.Components.Cdt
{
    public enum CdtBoxState
    {
        Standard,
        BoxOn
    }
}
