/*
 * Holds the last LED settings sent to CloudHub devices and pushes a new LED packet when they
 * change. Sync recomputes the left handset, microphone and right handset LEDs through
 * ToCloudHubLed, and reads the three function key states, returning true if anything differs from
 * the cache. ToCloudHubPacket turns the cached values into one LED packet. Refresh and TurnOff
 * send it to every device, but only when a device is ready and noise reduction is not disabled.
 * Hold and Release are set in SetToDefault and are not recomputed by Sync.
 */
using MineTra.Contracts;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Leds
{
    public class CloudHubLedsCacheItem : ICloudHubLedsCacheItem
    {
        private readonly CloudHubService _cloudHubService;
        /// <summary>
        /// The function key states are nullable so that a missing key (null) is tracked as its own
        /// state. The packet maps null to the enum's default value.
        /// </summary>
        private FunctionState? _leftKeyState;
        private FunctionState? _midKeyState;
        private FunctionState? _rightKeyState;

        public CloudHubLedsCacheItem(CloudHubService cloudHubService)
        {
            _cloudHubService = cloudHubService;
            SetToDefault();
        }

        /// <summary>
        /// Resets every LED to its idle setting and forgets the key states. The next Sync therefore
        /// reports a change if any key now has a state.
        /// </summary>
        private void SetToDefault()
        {
            LeftHandSet = (ICloudHubLed) CloudHubSettings.CloudHubLeds[ConnectionStateKey.Standby];
            Mic = (ICloudHubLed) CloudHubSettings.CloudHubLeds[ConnectionStateKey.Standby];
            RightHandSet = (ICloudHubLed) CloudHubSettings.CloudHubLeds[ConnectionStateKey.Standby];
            Release = (ICloudHubLed) CloudHubSettings.CloudHubLeds[ConnectionStateKey.Microphone];
            Hold = (ICloudHubLed) CloudHubSettings.CloudHubLeds[ConnectionStateKey.Hold];
            GroupOne = (ICloudHubLed) CloudHubSettings.CloudHubLeds[ConnectionStateKey.Standby];
            GroupTwo = (ICloudHubLed) CloudHubSettings.CloudHubLeds[ConnectionStateKey.Standby];
            GroupThree = (ICloudHubLed) CloudHubSettings.CloudHubLeds[ConnectionStateKey.Standby];
            _leftKeyState = null;
            _midKeyState = null;
            _rightKeyState = null;
        }

        public ICloudHubLed LeftHandSet { get; set; }

        public ICloudHubLed Mic { get; set; }

        public ICloudHubLed RightHandSet { get; set; }

        public ICloudHubLed Hold { get; set; }

        public ICloudHubLed Release { get; set; }

        public ICloudHubLed GroupOne { get; set; }

        public ICloudHubLed GroupTwo { get; set; }
        public ICloudHubLed GroupThree { get; set; }

        /// <summary>
        /// The argument is not read. The service comes from _cloudHubService, which is why
        /// RefreshIfSynced can pass null.
        /// </summary>
        public bool Sync(ICloudHubService cloudHubService)
        {
            var changed = false;
            var storage = _cloudHubService.Storage;
            var leftFromTargetMode = storage.DeviceUsableLookUp[AudioDeviceTarget.Left];
            var copyTargetMode = storage.DeviceUsableLookUp[AudioDeviceTarget.Copy];
            var rightFromTargetMode = storage.DeviceUsableLookUp[AudioDeviceTarget.Right];

            var oLeftHandSet = LeftHandSet;
            var nLeftHandSet = storage.LeftHandset.ToCloudHubLed(leftFromTargetMode, storage);
            // Each LED is compared with Equals, so changed is true only when a setting differs
            // from the cached one, not whenever it is rebuilt.
            if (!Equals(oLeftHandSet, nLeftHandSet))
            {
                LeftHandSet = nLeftHandSet;
                changed = true;
            }

            var oMic = Mic;
            var nMic = storage.Microphone.ToCloudHubLed(copyTargetMode, storage);
            if (!Equals(oMic, nMic))
            {
                Mic = nMic;
                changed = true;
            }

            var oRightHandSet = RightHandSet;
            var nRightHandSet = storage.RightHandset.ToCloudHubLed(rightFromTargetMode, storage);
            if (!Equals(oRightHandSet, nRightHandSet))
            {
                RightHandSet = nRightHandSet;
                changed = true;
            }

            var oLeftKeyState = _leftKeyState;
            var nLeftKeyState = _cloudHubService.FunctionKeyService.LeftFunctionKey?.State;
            if (!Equals(oLeftKeyState, nLeftKeyState))
            {
                _leftKeyState = nLeftKeyState;
                changed = true;
            }

            var oMidKeyState = _midKeyState;
            var nMidKeyState = _cloudHubService.FunctionKeyService.MiddleFunctionKey?.State;
            if (!Equals(oMidKeyState, nMidKeyState))
            {
                _midKeyState = nMidKeyState;
                changed = true;
            }

            var oRightKeyState = _rightKeyState;
            var nRightKeyState = _cloudHubService.FunctionKeyService.RightFunctionKey?.State;
            if (!Equals(oRightKeyState, nRightKeyState))
            {
                _rightKeyState = nRightKeyState;
                changed = true;
            }

            return changed;
        }

        public LedUsbPacket ToCloudHubPacket()
        {
            // GroupOne to GroupThree come from the function key states, not from the GroupOne to
            // GroupThree properties.
            var ledUsbPacket = new LedUsbPacket()
            {
                Header = 8,
                LeftHandset = Generate(LeftHandSet),
                Mic = Generate(Mic),
                RightHandset = Generate(RightHandSet),
                Hold = Generate(Hold),
                Release = Generate(Release),
                GroupOne = Generate(_leftKeyState.GetValueOrDefault()),
                GroupTwo = Generate(_midKeyState.GetValueOrDefault()),
                GroupThree = Generate(_rightKeyState.GetValueOrDefault())
            };
            // With Header = 8, the final header is 136.
            ledUsbPacket.Header |= 128; // Set the 8th bit
            return ledUsbPacket;
        }

        private LedDataUsbPacket Generate(FunctionState functionState)
        {
            CloudHubLed setting = CloudHubSettings.CloudHubFunctionLeds[functionState];

            return Generate((ICloudHubLed) setting);
        }

        private LedDataUsbPacket Generate(ICloudHubLed setting)
        {
            // A setting with no end color is steady: duty cycle 100, with the blink color equal to
            // the start color. With an end color it alternates at duty cycle 50.
            var dutyCycle = setting.EndColor == null
                ? (uint) 100
                : 50U;
            CloudHubSettings.Color blinkColor = setting.EndColor ?? setting.StartColor;
            // A setting without an intensity uses the enum's default intensity.
            CloudHubSettings.Intensity intensity = setting.Intensity.GetValueOrDefault();
            var packet = new LedDataUsbPacket();
            // The start and blink colours are ORed with the same constant before they are stored
            // in the packet.
            packet.Color = 520093696U | CloudHubSettings.Colors[setting.StartColor];
            packet.BlinkColor = 520093696U | CloudHubSettings.Colors[blinkColor];
            packet.BlinkRate = 1;
            packet.DutyCycle = (byte) dutyCycle;
            packet.Intensity = CloudHubSettings.Intensities[intensity];
            return packet;
        }

        public void Refresh()
        {
            // No packet is sent when no device is ready or the mode is DisableNoiseReduction. The
            // cache keeps its values anyway.
            if (!_cloudHubService.IsDeviceReady() ||
                _cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.DisableNoiseReduction)
            {
                return;
            }

            foreach (var cloudHubDeviceController in _cloudHubService.GetDevices())
            {
                // The packet sent is built by the storage's Leds cache, and each device controller
                // receives a packet.
                cloudHubDeviceController.SendToDevice(_cloudHubService.Storage.Leds.ToCloudHubPacket());
            }
        }

        public void RefreshIfSynced()
        {
            // Devices are written to only when Sync found a change, so unchanged LEDs cause no
            // traffic.
            if (Sync(null))
                Refresh();
        }

        public void TurnOff()
        {
            // The cache is reset even when the send below is skipped, so a later RefreshIfSynced
            // compares against the default values.
            SetToDefault();

            if (!_cloudHubService.IsDeviceReady() ||
                _cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.DisableNoiseReduction)
            {
                return;
            }
            
            foreach (var cloudHubDeviceController in _cloudHubService.GetDevices())
            {
                cloudHubDeviceController.SendToDevice(_cloudHubService.Storage.Leds.ToCloudHubPacket());
            }
        }

        /// <summary>
        /// Targets a single device and skips the readiness and mode checks used by TurnOff.
        /// </summary>
        public void TurnOffFromTargetDevice(ICloudHubDeviceController device)
        {
            SetToDefault();
            device.SendToDevice(_cloudHubService.Storage.Leds.ToCloudHubPacket());
        }
    }
}
