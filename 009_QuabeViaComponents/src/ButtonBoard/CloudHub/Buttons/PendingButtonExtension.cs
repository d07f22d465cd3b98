/*
 * Maps a call type to the icon that pending-request buttons show for it.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub.Buttons
{
    using MineTra.Contracts;
    using static DrameNix.Common.DialPadState.CloudHub.CloudHubSettings;
    using QuabeVia.Components.DialBoard.Button;

    public static class PendingButtonExtension
    {
        /// <summary>
        /// Five call types have their own icon; any other type maps to Icon.Off.
        /// </summary>
        public static Icon CallTypeIcon(CallType callType)
        {
            switch (callType)
            {
                case CallType.External: return Icon.Query;
                case CallType.Pager: return Icon.Pager;
                case CallType.SMS: return Icon.C9Chat;
                case CallType.Phone: return Icon.Phone;
                case CallType.OnlineMeeting: return Icon.ATT;
                default: return Icon.Off;
            }
        }
    }
}
