namespace DalbeDex.Common.Components.Services.SipServices
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Holds magic strings used in SIP labs.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SipStringConstants
    {
        /// <summary>
        /// Prefix for header values that carry call information; the trailing semicolon means
        /// parameters follow directly after it, so callers append them without adding their own
        /// separator.
        /// </summary>
        public const string InfoPrefix = "<urn:x-cisco-remotecc:callinfo>;";

        /// <summary>
        /// File in the /audio folder we want to use for the ring tone
        /// </summary>
        public const string RingToneWavFile = "ringbacktone.wav";

        /// <summary>
        /// Registration failed because the "resolved transport list" was against a port not in use.
        /// Eg. Outbound proxy listening on 5061 but registration is against 5060
        ///
        /// Is not a specified SIP event.
        /// </summary>
        public const string RegistrationTransportFailure = "Registration failure: 503 Transport failure: no transports left to try";
    }
}
