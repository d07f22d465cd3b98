/*
 * Handles the eight group function keys. Each static instance pairs one broadcast group code with
 * its mapped key, and a press is forwarded to the matching group item on the CloudHub dial pad.
 */
using System.Linq;
using DrameNix.Common.CloudHub;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using C9CallTypes.Group.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.FunctionKeys
{
    public class GroupFunctionButton : CloudHubFunctionKeyHandlerBase
    {
        /// <summary>
        /// Only these eight instances exist because the constructor is private.
        /// CloudHubFunctionKeyHandlerBase.GetInstance hands them out by key.
        /// </summary>
        public static GroupFunctionButton Group1Instance { get; }
        public static GroupFunctionButton Group2Instance { get; }
        public static GroupFunctionButton Group3Instance { get; }
        public static GroupFunctionButton Group4Instance { get; }
        public static GroupFunctionButton Group5Instance { get; }
        public static GroupFunctionButton Group6Instance { get; }
        public static GroupFunctionButton Group7Instance { get; }
        public static GroupFunctionButton Group8Instance { get; }

        /// <summary>
        /// Maps a group key to its broadcast code. Any other key gives None.
        /// </summary>
        private BroadcastGroupCode GetButton(MappedFunctionKey mappedFunction)
        {
            switch (mappedFunction)
            {
                case MappedFunctionKey.Group1: return BroadcastGroupCode.Group1;
                case MappedFunctionKey.Group2: return BroadcastGroupCode.Group2;
                case MappedFunctionKey.Group3: return BroadcastGroupCode.Group3;
                case MappedFunctionKey.Group4: return BroadcastGroupCode.Group4;
                case MappedFunctionKey.Group5: return BroadcastGroupCode.Group5;
                case MappedFunctionKey.Group6: return BroadcastGroupCode.Group6;
                case MappedFunctionKey.Group7: return BroadcastGroupCode.Group7;
                case MappedFunctionKey.Group8: return BroadcastGroupCode.Group8;
                default: return BroadcastGroupCode.None;
            }
        }

        static GroupFunctionButton()
        {
            Group1Instance = new GroupFunctionButton(BroadcastGroupCode.Group1, MappedFunctionKey.Group1);
            Group2Instance = new GroupFunctionButton(BroadcastGroupCode.Group2, MappedFunctionKey.Group2);
            Group3Instance = new GroupFunctionButton(BroadcastGroupCode.Group3, MappedFunctionKey.Group3);
            Group4Instance = new GroupFunctionButton(BroadcastGroupCode.Group4, MappedFunctionKey.Group4);
            Group5Instance = new GroupFunctionButton(BroadcastGroupCode.Group5, MappedFunctionKey.Group5);
            Group6Instance = new GroupFunctionButton(BroadcastGroupCode.Group6, MappedFunctionKey.Group6);
            Group7Instance = new GroupFunctionButton(BroadcastGroupCode.Group7, MappedFunctionKey.Group7);
            Group8Instance = new GroupFunctionButton(BroadcastGroupCode.Group8, MappedFunctionKey.Group8);
        }

        private GroupFunctionButton(BroadcastGroupCode code, MappedFunctionKey key)
        {
            GroupCode = code;
            MappedFunction = key;
        }

        private BroadcastGroupCode GroupCode { get; }

        /// <summary>
        /// This is set once in the constructor, so each instance reports the key it was built with;
        /// for example, Group3Instance reports Group3.
        /// </summary>
        public override MappedFunctionKey MappedFunction { get; }


        public override void PressButton(ICloudHubService cloudHubService, bool pressed)
        {
            // Every page is searched in storage order and the first group item with a matching
            // code is taken. If two items share a code, only the first is driven.
            var groupButton = cloudHubService.Storage.Pages
                .SelectMany(p => p.Items.OfType<IGroupDialPadItem>())
                .FirstOrDefault(i => i.BroadcastGroupCode == GroupCode);
            // When no page holds a matching item, the key is ignored without any notification.
            if (groupButton == null)
            {
                return;
            }
            // Unlike the other function keys, both press and release are forwarded, directly on
            // the calling thread. The item's own IsLatching setting decides whether the press
            // latches.
            groupButton.HardwarePress(pressed, groupButton.IsLatching);
        }
    }
}
