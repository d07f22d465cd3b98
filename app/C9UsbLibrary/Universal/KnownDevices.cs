// Stands in for the USB library's list of known devices, written from its callers (012 UsbServiceNew,
// 032 ButtonBoardService, 033 MainViewModel, 009 C9DeviceManager, 037 WindowAudioDeviceAdapter).
// The CloudHub ids are the ones 018 gives (vendor 11394, products 771-773); the audio name keywords
// are the names 015's gateway matches for the same devices. Ids that no part gives are -1, which no
// USB device reports, and a keyword list that no part gives is empty (its callers match nothing then).
namespace C9UsbLibrary.Universal
{
    public static class KnownDevices
    {
        private const int CloudHubVendorId = 11394;
        private const int Unknown = -1;

        public static readonly DeviceInfo C9ButtonBoard = new DeviceInfo(Unknown, Unknown, true);

        public static readonly DeviceInfo C9CloudHubDisplayOne = new DeviceInfo(CloudHubVendorId, 771, true);

        public static readonly DeviceInfo C9CloudHubDisplayTwo = new DeviceInfo(CloudHubVendorId, 772, true);

        public static readonly DeviceInfo C9CloudHubIo = new DeviceInfo(CloudHubVendorId, 773, true);

        public static readonly DeviceInfo C9CloudHubAudio1 = new DeviceInfo(CloudHubVendorId, Unknown, true);

        public static readonly DeviceInfo C9CloudHubAduio2 = new DeviceInfo(CloudHubVendorId, Unknown, true);

        public static readonly DeviceInfo C9CloudHubAudio3 = new DeviceInfo(CloudHubVendorId, Unknown, true);

        public static readonly DeviceInfo C9CloudHubAudio4 = new DeviceInfo(CloudHubVendorId, Unknown, true);

        public static readonly string[] CloudHubInternal = { "CloudHub Internal" };

        public static readonly string[] CloudHubLeftHandset = { "CloudHub Left" };

        public static readonly string[] CloudHubRightHandset = { "CloudHub Right" };

        public static readonly string[] C9HandsetKeywords = { "Dalmemex Handset" };

        public static readonly string[] C9GooseNeckMicrophoneKeywords = { };
    }
}
