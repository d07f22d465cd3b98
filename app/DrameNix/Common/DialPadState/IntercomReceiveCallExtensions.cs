/*
 * Converts intercom receive-call modes between the button data string, the intercom invoke mode,
 * the contract's receive-call state and a short button label, and holds a tooltip text for each
 * mode. Ring is the fallback whenever the string is absent or not recognized.
 */
using DrariRia.Dto;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState.Models;
using C9CallTypes.Intercom.Contracts;

namespace DrameNix.Common.DialPadState
{
    public static class IntercomReceiveCallExtensions
    {
        /// <summary>
        /// Only the two auto modes map to a specific invoke mode. Ring and any other value become
        /// Automatic.
        /// </summary>
        public static IntercomInvokeMode ToIntercomInvokeMode(this ReceiveCallMode state)
        {
            switch (state)
            {
                case ReceiveCallMode.AutoSpeaker:
                    return IntercomInvokeMode.IntercomAutoSpeaker;
                case ReceiveCallMode.AutoAnswer:
                    return IntercomInvokeMode.IntercomAutoAnswer;
                default:
                    return IntercomInvokeMode.Automatic;
            }
        }

        /// <summary>
        /// These are mutable public static fields, so a change made anywhere is seen by every
        /// reader.
        /// </summary>
        public static string AutoAnswerTooltip = "Microphone and audio auto-engages.";
        public static string AutoSpeakerTooltip = "Caller audio is heard but microphone does not auto-engage.";
        public static string RingingTooltip = "All incoming calls ring.";

        /// <summary>
        /// Ring, like any other mode outside the two auto modes, gets an empty label.
        /// </summary>
        public static string ToButtonString(this ReceiveCallMode state)
        {
            switch (state)
            {
                case ReceiveCallMode.AutoSpeaker:
                    return "SPKR";
                case ReceiveCallMode.AutoAnswer:
                    return "AUTO";
            }

            return string.Empty;
        }

        public static bool IsAutoAction(this ReceiveCallMode state)
        {
            return state == ReceiveCallMode.AutoSpeaker || state == ReceiveCallMode.AutoAnswer;
        }

        /// <summary>
        /// The comparisons are exact and case-sensitive, so "autoanswer" falls through to Ring, as
        /// do null and empty strings.
        /// </summary>
        public static ReceiveCallMode ReceiveCallStateToEnum(this ButtonArr btnArr)
        {
            if (string.IsNullOrEmpty(btnArr.ReceiveCallState))
            {
                return ReceiveCallMode.Ring;
            }

            if (btnArr.ReceiveCallState.Equals("AutoAnswer"))
            {
                return ReceiveCallMode.AutoAnswer;
            }

            if (btnArr.ReceiveCallState.Equals("AutoSpeaker"))
            {
                return ReceiveCallMode.AutoSpeaker;
            }

            return ReceiveCallMode.Ring;
        }

        /// <summary>
        /// A value outside the three modes maps to None instead of throwing.
        /// </summary>
        public static ReceiveCallState ToReceiveCallState(this ReceiveCallMode state)
        {
            switch (state)
            {
                case ReceiveCallMode.Ring:
                    return ReceiveCallState.Ring;
                case ReceiveCallMode.AutoAnswer:
                    return ReceiveCallState.AutoAnswer;
                case ReceiveCallMode.AutoSpeaker:
                    return ReceiveCallState.AutoSpeaker;
                default:
                    return ReceiveCallState.None;
            }
        }
    }
}
