/*
 * Converts a dial pad button to the numeric value used for dual-tone signaling.
 */
namespace DrameNix.Common.CallWell
{
    using DrameNix.Common;


    public static class DialPadButtonEnumExtensions
    {
        /// <summary>
        /// Digits map to themselves, with Zero as 0, Star as 10 and Hash as 11, so valid results
        /// run from 0 through 11. Any other enum value returns -1, which lies outside that range
        /// and marks a button with no tone value.
        /// </summary>
        public static int ToDualToneValue(this DialPadButtonPadButtonEnum button)
        {
            switch (button)
            {
                case DialPadButtonPadButtonEnum.One:
                    return 1;
                case DialPadButtonPadButtonEnum.Two:
                    return 2;
                case DialPadButtonPadButtonEnum.Three:
                    return 3;
                case DialPadButtonPadButtonEnum.Four:
                    return 4;
                case DialPadButtonPadButtonEnum.Five:
                    return 5;
                case DialPadButtonPadButtonEnum.Six:
                    return 6;
                case DialPadButtonPadButtonEnum.Seven:
                    return 7;
                case DialPadButtonPadButtonEnum.Eight:
                    return 8;
                case DialPadButtonPadButtonEnum.Nine:
                    return 9;
                case DialPadButtonPadButtonEnum.Zero:
                    return 0;
                case DialPadButtonPadButtonEnum.Star:
                    return 10;
                case DialPadButtonPadButtonEnum.Hash:
                    return 11;
                default:
                    return -1;
            }
        }
    }
}
