// Written from its callers (018 CloudHubService, 033 Cloud9DeviceInteropService); no part holds it.
namespace DrameNix.Contracts.Services
{
    /// <summary>
    /// Tells the button board when any CloudHub device connects or disconnects.
    /// </summary>
    public interface ICloud9DeviceInteropService
    {
        void CloudHubOnAnyDeviceConnected(bool anyDeviceConnection);
    }
}
