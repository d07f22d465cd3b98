/*
 * Describes one system audio device: name, GUID string, selectability, system-default status, and
 * flags marking CloudHub and C9 hardware roles.
 */
namespace DrameNix.Common.Components.Audio
{
    public interface IWindowAudioDeviceAdapter
    {
        string Name { get; }
        string Guid { get; }
        bool IsSelectable { get; }
        bool IsSystemDefault { get; }
        bool IsCloudHubMic { get; }
        bool IsCloudHubLhs { get; }
        bool IsCloudHubRhs { get; }
        bool IsC9GooseNeck { get; }
        bool IsC9Handset { get; }
    }
}
