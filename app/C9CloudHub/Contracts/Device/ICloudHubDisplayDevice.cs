namespace C9CloudHub.Contracts.Device
{
    /// <summary>
    /// One of the console's display units.
    /// </summary>
    public interface ICloudHubDisplayDevice : ICloudHubDevice
    {
    }
}
