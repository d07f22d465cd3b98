/*
 * A labelled navigator action, invoked with the hub service and the press state.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubPageNavigator
    {
        string Label { get; }
        void Invoke(ICloudHubService cloudHubService, bool pressed);
    }
}
