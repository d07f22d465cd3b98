namespace DrameNix.Common.DialPadState.CloudHub
{
    /// <summary>
    /// One of the console's display units.
    /// </summary>
    public interface ICloudHubDisplayDevice : ICloudHubDevice
    {
    }
}
