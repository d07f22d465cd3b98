namespace MineTra.Contracts
{
    /// <summary>
    /// Model for interact between auth and webrtc event gateway.
    /// </summary>
    public interface IWindowsAudioDevice
    {
        /// <summary>
        /// The device GUID as a string; it identifies the device across renames.
        /// </summary>
        string Guid { get; set; }
        /// <summary>
        /// The display name of the device, which is not guaranteed to be unique.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// When false, the device is listed but should not be offered for selection.
        /// </summary>
        bool IsSelectable { get; set; }
    }
}
