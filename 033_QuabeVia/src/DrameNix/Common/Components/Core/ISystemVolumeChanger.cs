/*
 * Contract for reading and setting an integer volume, with a change callback.
 */
namespace DrameNix.Common.Components.Core
{
    public interface ISystemVolumeChanger
    {
        void SetVolume(int value);
        int GetVolume();
        void Dispose();
        System.Action<int> VolumeChanged { get; set; }
    }
}
