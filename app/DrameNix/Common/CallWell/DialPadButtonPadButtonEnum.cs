/*
 * Names the keypad keys plus None. Zero has ordinal 11, not 0, so casting a key to int does not
 * give its digit.
 */
namespace DrameNix.Common.CallWell
{
    public enum DialPadButtonPadButtonEnum
    {
        None,
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven,
        Eight,
        Nine,
        Star,
        Zero,
        Hash
    }
}
