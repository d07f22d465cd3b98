/*
 * Names each connection strategy kind as an int-backed enum running from None = 0 to TvAudio = 22.
 * Strategies and requests each report one of these values through their StrategyType property.
 */
namespace DrameNix.Common.DialPadState.CallConnections
{
    public enum ConnectionStrategyType
    {
        None,
        RingDown,
        ShoutDown,
        Group,
        Hoot,
        Intercom,
        SipIntercom,
        CloudDialToneLaRequestStrategy,
        CloudDialToneLaResponseStrategy,
        CloudDialToneConfTransferRequestStrategy,
        CloudDialToneConfTransferResponseStrategy,
        CloudDialToneSfuConferenceResponseStrategy,
        CloudDialToneUnsupervisedConferenceInstantMessageSendStrategy,
        CloudDialToneUnsupervisedConferenceInstantMessageReceiveStrategy,
        CloudDialToneUnsupervisedConferenceActionStrategy,
        CloudDialToneActionStrategy,
        CloudDialToneImActionStrategy,
        CloudDialToneBoxOnStrategy,
        SipIntercomRequest,
        SipIntercomResponse,
        SipDynamicIntercom,
        ClickToCall,
        TvAudio,

        // Members below are added from the callers: the same values under the names they use.
        C2C = ClickToCall,
        /// <summary>
        /// Aliases share their value, so Composite == ShoutDown is true and Enum.GetValues lists
        /// such values twice. ToString may return either name, and a switch cannot have case labels
        /// for both.
        /// </summary>
        Composite = ShoutDown,
        Modal = RingDown,
        Search = Group,
        IntercomRequest = Intercom,
        /// <summary>
        /// This evaluates to 18, the same value as SipIntercomRequest.
        /// </summary>
        SipIntercomRequestRequest = SipIntercomRequest,
        SipIntercomResponseRequest = SipIntercomResponse,
        SipDynamicIntercomRequest = SipDynamicIntercom
    }
}
