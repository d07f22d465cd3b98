/*
 * Static lookup tables that turn enum values into UI strings. CallWellIds gives the automation id
 * for each call well, and CallModeDescription gives the display text for each receive-call mode.
 */
using System.Collections.Generic;
using DrameNix.Common.Automation;

namespace C9UIAutomation.Constants
{
    public class SelectorCollections
    {
        /// <summary>
        /// Six wells are mapped. Indexing with any other CallWell value throws
        /// KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        public static readonly Dictionary<CallWell, string> CallWellIds =
            new Dictionary<CallWell, string>
            {
            { CallWell.Device1, "CallWellLeftDevice"},
            { CallWell.Microphone, "CallWellMicrophone" },
            { CallWell.Device2, "CallWellRightDevice" },
            { CallWell.DynamicGroupIntercomDevice1, "CallWellDynamicGroupIntercomLeftDevice" },
            { CallWell.DynamicGroupIntercomMicrophone, "CallWellDynamicGroupIntercomMicrophone" },
            { CallWell.DynamicGroupIntercomDevice2, "CallWellDynamicGroupIntercomRightDevice" }

            };
        /// <summary>
        /// Covers Ring, AutoSpeaker and AutoAnswer only.
        /// </summary>
        public static readonly Dictionary<ReceiveCallMode, string> CallModeDescription =
            new Dictionary<ReceiveCallMode, string>
            {
                { ReceiveCallMode.Ring, "Ringing" },
                { ReceiveCallMode.AutoSpeaker, "Auto-Speaker" },
                { ReceiveCallMode.AutoAnswer, "Auto-Answer" }
            };
    }
}
