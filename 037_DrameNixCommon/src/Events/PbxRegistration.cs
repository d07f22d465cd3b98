/*
 * Declares a Prism pub/sub event whose payload is a RegistrationStatusInfo, which pairs a
 * RegistrationStatusLevel with a message string.
 */
namespace DrameNix.Common.Events
{
    using global::Prism.Events;

    public class PbxRegistrationComplete : PubSubEvent<RegistrationStatusInfo>
    {
    }

    public class RegistrationStatusInfo
    {
        public RegistrationStatusLevel RegistrationStatusLevel { get; set; }
        public string Message { get; set; }

    }
}
