/*
 * Immutable bundle of the current user and their group, the target user and their group, whether
 * both are in the same firm, and a call type that defaults to None.
 */
using MineTra.Contracts;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationParameter
    {
        /// <summary>
        /// The constructor takes selfGroup before targetUser, which differs from the order the
        /// properties are declared in.
        /// </summary>
        public ButtonCreationParameter(ButtonCreationUser self, ButtonCreationFirmGroup selfGroup, ButtonCreationUser targetUser, ButtonCreationFirmGroup targetGroup,
            bool isSameFirm, CallType callType = CallType.None)
        {
            Self = self;
            TargetUser = targetUser;
            SelfGroup = selfGroup;
            TargetGroup = targetGroup;
            IsSameFirm = isSameFirm;
            CallType = callType;
        }

        public ButtonCreationUser Self { get; }
        public ButtonCreationUser TargetUser { get; }
        public ButtonCreationFirmGroup SelfGroup { get; }
        public ButtonCreationFirmGroup TargetGroup { get; }
        public bool IsSameFirm { get; }
        public CallType CallType { get; }
    }
}
