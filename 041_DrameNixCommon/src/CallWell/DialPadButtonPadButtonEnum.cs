/*
 * Dial pad keys; One to Nine equal their digit, but Star is 10 and Zero is 11.
 */
namespace DrameNix.Common.CallWell
{
    public enum DialPadButtonPadButtonEnum
    {
        None = 0,
        One = 1,
        Two = 2,
        Three = 3,
        Four = 4,
        Five = 5,
        Six = 6,
        Seven = 7,
        Eight = 8,
        Nine = 9,
        Star = 10,
        Zero = 11,
        Hash = 12
    }
}
