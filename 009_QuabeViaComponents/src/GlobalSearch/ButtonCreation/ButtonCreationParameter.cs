/*
 * Immutable bundle that carries the flow's state between chain steps: the acting user and their
 * group, the target user and group, and the call type. A step that changes a choice builds a new
 * instance.
 */
using MineTra.Contracts;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationParameter
    {
        public ButtonCreationParameter(ButtonCreationUser self, ButtonCreationFirmGroup selfGroup, ButtonCreationUser targetUser, ButtonCreationFirmGroup targetGroup, CallType callType)
        {
            Self = self;
            TargetUser = targetUser;
            SelfGroup = selfGroup;
            TargetGroup = targetGroup;
            CallType = callType;
        }

        public ButtonCreationUser Self { get; }
        public ButtonCreationUser TargetUser { get; }
        public ButtonCreationFirmGroup SelfGroup { get; }
        public ButtonCreationFirmGroup TargetGroup { get; }
        public CallType CallType { get; }
    }
}
