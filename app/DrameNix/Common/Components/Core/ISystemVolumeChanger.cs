/*
 * Gets and sets the volume as an int and reports changes to it.
 */
namespace DrameNix.Common.Components.Core
{
    public interface ISystemVolumeChanger
    {
        void SetVolume(int value);
        int GetVolume();
        void Dispose();
        /// <summary>
        /// This is a settable delegate property, not an event, so assigning it replaces any earlier
        /// handler.
        /// </summary>
        System.Action<int> VolumeChanged { get; set; }
    }
}
