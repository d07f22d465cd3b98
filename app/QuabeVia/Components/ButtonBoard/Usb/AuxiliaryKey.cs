/*
 * Gives the auxiliary keys fixed values 0 to 3 and 28 to 31, leaving 4 through 27 unnamed.
 */
namespace QuabeVia.Components.ButtonBoard.Usb
{
    public enum AuxiliaryKey
    {
        Toggle = 0,
        UpArrow = 1,
        DownArrow = 2,
        Menu = 3,
        Handset = 28,
        Transfer = 29,
        Hold = 30,
        Release = 31
    }
}
