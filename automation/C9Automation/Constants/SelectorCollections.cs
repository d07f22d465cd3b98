/*
 * Static lookup tables that map call wells to the accessibility ids of their UI elements and
 * receive-call modes to their display text.
 */
using System.Collections.Generic;
using DrameNix.Common.DialPadState.Models;
using CallWell = DrameNix.Common.Automation.CallWell;

namespace C9Automation.Constants
{
    public class SelectorCollections
    {
        /// <summary>
        /// Each WithDynamic variant maps to the dynamic group intercom form of the same device's
        /// id.
        /// </summary>
        public static readonly Dictionary<CallWell, string> CallWellIds = new Dictionary<CallWell, string>
        {
            { CallWell.LeftHandset, "CallWellLeftDevice" },
            { CallWell.Microphone, "CallWellMicrophone" },
            { CallWell.RightHandset, "CallWellRightDevice" },
            { CallWell.LeftHandsetWithDynamic, "CallWellDynamicGroupIntercomLeftDevice" },
            { CallWell.MicrophoneWithDynamic, "CallWellDynamicGroupIntercomMicrophone" },
            { CallWell.RightHandsetWithDynamic, "CallWellDynamicGroupIntercomRightDevice" }
        };

        /// <summary>
        /// Only three modes are mapped; indexing with any other mode throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<ReceiveCallMode, string> CallModeDescription = new Dictionary<ReceiveCallMode, string>()
        {
            { ReceiveCallMode.Ring, "Ringing" },
            { ReceiveCallMode.AutoSpeaker, "Auto-Speaker" },
            { ReceiveCallMode.AutoAnswer, "Auto-Answer" },
        };
    }
}
