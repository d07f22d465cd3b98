namespace MineTra.Contracts
{
    /// <summary>
    /// An audio device as the media engine lists it, by its id and its display name.
    /// </summary>
    public class WindowsAudioDevice : IWindowsAudioDevice
    {
        public WindowsAudioDevice(string guid, string name)
        {
            Guid = guid;
            Name = name;
            IsSelectable = true;
        }

        public string Guid { get; set; }
        public string Name { get; set; }
        public bool IsSelectable { get; set; }
    }
}
