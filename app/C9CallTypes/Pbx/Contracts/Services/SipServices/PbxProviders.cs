// Stands in for the PBX provider list that SipConfigSettings sets and the call manager, processors and settings compare against.
namespace C9CallTypes.Pbx.Contracts.Services.SipServices
{
    /// <summary>
    /// The PBX provider of the user's phone line. A line with no provider stored is the Cisco
    /// setup, so NoPbxProvider and Cisco are one value.
    /// </summary>
    public enum PbxProviders
    {
        NoPbxProvider,
        Cisco = NoPbxProvider,
        Onsip,
        Other,
        Avaya,
        BroadSoft,
        C9,
        Pexip,
        Vonage,
        Zeacom,

        // The standard processor's names for the providers that SipConfigSettings sets: the port
        // goes with the domain for the no-provider (Cisco) setup and Other, the bare domain for
        // Onsip.
        Polycom = NoPbxProvider,
        SwitchVox = Other,
        Twilio = Onsip
    }
}
