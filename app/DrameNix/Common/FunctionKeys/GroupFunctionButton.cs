/*
 * Exposes each broadcast group as a function key. The handler wraps the group's dial pad item and
 * takes its label from the user's stored group preferences or a numbered default. It maps group
 * numbers onto function key values through GetFunctionKeyOfGroup.
 */
using C9CallTypes.Group.Contracts;
using C9Logging.Contracts;
using System;
using System.Linq;

namespace DrameNix.Common.FunctionKeys
{
    using DrameNix.Common.Components.UserPreferences;

    using DialPadState;

    public class GroupFunctionButton : FunctionKeyHandlerBase
    {
        private IGroupDialPadItem _underlying;

        public BroadcastGroupCode GroupCode { get; }
        public override MappedFunctionKey MappedFunction { get; }

        public void SetLabel(string label) => Label = label;

        public override void PressButton(bool pressed, bool fromCloudHub)
        {
            if (_underlying == null)
            {
                return;
            }

            // CloudHub presses and releases are both forwarded to the item's hardware press along
            // with its latching flag. Other sources act only on the press, by running the item's
            // command.
            if (fromCloudHub)
            {
                _underlying.HardwarePress(pressed, HardwareType.CloudHub, _underlying.IsLatching, null, false);
            }
            else if (pressed)
            {
                _underlying.InvokeCommand.Execute(null);
            }
        }

        public GroupFunctionButton(IGroupDialPadItem item, ILogService logService, IFunctionService functionService) : base(logService, functionService)
        {
            GroupCode = item.BroadcastGroupCode;
            var groupCode = (int)GroupCode;

            _underlying = item;
            // Group 3 is looked up as GroupRef "G3"; an empty or missing label falls back to
            // "Group Broadcast 3".
            var nameFromDb = FunctionService.UserPreferenceCacheService?.Gbtn.Groups.FirstOrDefault(g => g.GroupRef == $"G{groupCode}")?.Label;
            Label = !String.IsNullOrEmpty(nameFromDb) ? nameFromDb : $"Group Broadcast {groupCode}";

            Description = $"Press to broadcast to buttons linked to Group Broadcast button #{groupCode}";
            Category = "Group Broadcast";

            MappedFunction = groupCode.GetFunctionKeyOfGroup();
        }
    }

    public static class GroupFunctionKeyExtensions
    {
        public static MappedFunctionKey GetFunctionKeyOfGroup(this int groupNumber)
        {
            // Group numbers start at enum value 7: group 1 maps to 7 and group 3 maps to 9.
            return (MappedFunctionKey)(groupNumber - 1 + 7);
        }
    }
}
