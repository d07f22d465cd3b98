/*
 * Whether a box-on button acts momentary or latching.
 */
namespace DrameNix.Contracts.UserPreferences
{
    public enum BoxOnButtonBehavior { Momentary, Latching }
}
