using System;
using System.Linq;
using C9UsbLibrary.Universal;
using Prism.Mvvm;

namespace DrameNix.Common.Components.Audio
{
    /// <summary>
    /// Wraps one audio device by name and id. Equality and hashing ignore case on both, and null
    /// inputs become empty strings.
    /// </summary>
    public class WindowAudioDeviceAdapter : BindableBase, IWindowAudioDeviceAdapter
    {
        private readonly string _guid;
        private readonly string _name;

        public WindowAudioDeviceAdapter(string name, string guid, bool isSelectable = true)
        {
            _name = name ?? string.Empty;
            _guid = guid ?? string.Empty;
            IsSelectable = isSelectable;

            // Only the id "default" in any casing marks the system default device.
            IsSystemDefault = !string.IsNullOrEmpty(guid) &&
                              string.Equals(guid, "default", StringComparison.InvariantCultureIgnoreCase);

            // A known-device flag is set only when the name contains every keyword in its list.
            // The match is case-sensitive; an empty name, or the empty gooseneck list, never matches.
            IsCloudHubMic = !string.IsNullOrEmpty(_name) &&
                            KnownDevices.CloudHubInternal.All(k => _name.Contains(k));

            IsCloudHubLhs = !string.IsNullOrEmpty(_name) &&
                            KnownDevices.CloudHubLeftHandset.All(k => _name.Contains(k));

            IsCloudHubRhs = !string.IsNullOrEmpty(_name) &&
                            KnownDevices.CloudHubRightHandset.All(k => _name.Contains(k));

            IsC9GooseNeck = !string.IsNullOrEmpty(_name) && KnownDevices.C9GooseNeckMicrophoneKeywords.Length > 0 &&
                            KnownDevices.C9GooseNeckMicrophoneKeywords.All(k => _name.Contains(k));

            IsC9Handset = !string.IsNullOrEmpty(_name) &&
                          KnownDevices.C9HandsetKeywords.All(k => _name.Contains(k));
        }

        public string Name
        {
            get { return _name; }
        }

        public string Guid
        {
            get { return _guid; }
        }

        public bool IsSelectable { get; }

        public bool IsSystemDefault { get; }

        public bool IsCloudHubMic { get; }
        public bool IsCloudHubLhs { get; }
        public bool IsCloudHubRhs { get; }
        public bool IsC9GooseNeck { get; }
        public bool IsC9Handset { get; }

        #region Equality

        /// <summary>
        /// Hashes with the same case-insensitive comparer Equals uses, so equal adapters always
        /// hash alike; summing two hashes may overflow and wrap, which is harmless here.
        /// </summary>
        public override int GetHashCode()
        {
            // always make sure the value is consistent!
            // guid is unique on its own but just to be safe since we can't ensure
            // that all implementations will have that uniqueness.
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(_guid) + StringComparer.InvariantCultureIgnoreCase.GetHashCode(_name);
        }

        public int Hash => GetHashCode();

        /// <summary>
        /// Only another WindowAudioDeviceAdapter can be equal; other IWindowAudioDeviceAdapter
        /// types always compare false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var adapter = obj as WindowAudioDeviceAdapter;
            if (adapter == null)
            {
                return false;
            }

            // always exact matched.
            return string.Equals(Guid, adapter.Guid, StringComparison.InvariantCultureIgnoreCase) &&
                   string.Equals(Name, adapter.Name, StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion
    }
}
