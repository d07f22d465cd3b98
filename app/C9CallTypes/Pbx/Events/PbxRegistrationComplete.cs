/*
 * Declares a Prism event whose RegistrationStatusInfo payload pairs a RegistrationStatusLevel with
 * a free-text message for subscribers.
 */
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using Prism.Events;

namespace C9CallTypes.Pbx.Events
{
    public class PbxRegistrationComplete : PubSubEvent<RegistrationStatusInfo>
    {
    }

    public class RegistrationStatusInfo
    {
        public RegistrationStatusLevel RegistrationStatusLevel { get; set; }
        public string Message { get; set; }
    }
}
