/*
 * Declares a call well that can start and stop something tied to call duration.
 */
namespace C9CloudHub.Contracts.Elements.CallWells
{
    public interface ICloudHubCallDurationAwareCallWell
    {
        void Start();
        void Stop();
    }
}
