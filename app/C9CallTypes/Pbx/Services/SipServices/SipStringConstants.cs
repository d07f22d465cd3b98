/*
 * Holds fixed strings as public constants; being const, each value is compiled into code that
 * references it, so changing one means rebuilding those callers.
 */
namespace C9CallTypes.Pbx.Services.SipServices
{
    using System.Diagnostics.CodeAnalysis;

    [ExcludeFromCodeCoverage]
    public class SipStringConstants
    {
        public const string InfoPrefix = "<urn:x-cisco-remotecc:callinfo>;";

        public const string RingToneWavFile = "ringbacktone.wav";

        public const string RegistrationTransportFailure = "Registration failure: 503 Transport failure: no transports left to try";
    }
}
