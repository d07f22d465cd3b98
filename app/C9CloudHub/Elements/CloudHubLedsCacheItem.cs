/*
 * Holds the LED states for the CloudHub handsets, microphone, hold, release and three group keys,
 * and sends them to devices as a USB packet. Sync reads the current handset and microphone states
 * and the function key states from the service storage, and reports whether anything changed.
 * ToCloudHubPacket turns each LED setting into color, blink and intensity bytes. Refresh and
 * TurnOff send the storage's Leds packet to every device, but only while a device is ready and the
 * current mode is not Pick. RefreshIfSynced joins the two steps, so packets go out only after a
 * change.
 */
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.FunctionKeys;
using System.Collections.Generic;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Services;
using DrameNix.Common.Components.Audio;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Modes;

namespace C9CloudHub.Elements
{
    public class CloudHubLedsCacheItem : ICloudHubLedsCacheItem
    {
        private readonly CloudHubService _cloudHubService;
        /// <summary>
        /// Last function key states seen by Sync; null means no state has been read yet or the key
        /// is absent.
        /// </summary>
        private FunctionState? _leftKeyState;
        private FunctionState? _midKeyState;
        private FunctionState? _rightKeyState;

        public CloudHubLedsCacheItem(CloudHubService cloudHubService)
        {
            _cloudHubService = cloudHubService;
            SetToDefault();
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
        /// Puts every LED back to its idle, release or hold setting and clears the key states, so
        /// the next Sync counts any current key state as a change.
        /// </summary>
        private void SetToDefault()
        {
            LeftHandSet = CloudHubLeds[ConnectionStateKey.Idle];
            Mic = CloudHubLeds[ConnectionStateKey.Idle];
            RightHandSet = CloudHubLeds[ConnectionStateKey.Idle];
            Release = CloudHubLeds[ConnectionStateKey.Release];
            Hold = CloudHubLeds[ConnectionStateKey.IHold];
            GroupOne = CloudHubLeds[ConnectionStateKey.Idle];
            GroupTwo = CloudHubLeds[ConnectionStateKey.Idle];
            GroupThree = CloudHubLeds[ConnectionStateKey.Idle];
            _leftKeyState = null;
            _midKeyState = null;
            _rightKeyState = null;
        }

        /// <summary>
        /// Returns true if at least one LED or key state was replaced. A device LED is kept as it
        /// is when storage gives null for it, so a missing device never clears its LED.
        /// </summary>
        public bool Sync(ICloudHubService b)
        {
            var changed = false;
            var storage = _cloudHubService.Storage;
            var speakerMode = storage.DeviceUsableLookUp[AudioDeviceTarget.Speaker];
            var micMode = storage.DeviceUsableLookUp[AudioDeviceTarget.Microphone];
            var handsetMode = storage.DeviceUsableLookUp[AudioDeviceTarget.LeftHandset];

            var leftHandSet = LeftHandSet;
            var leftHandSetLed = storage.LeftHandset
                ?.ToCloudHubLed(micMode, storage);

            // Each device LED is rebuilt from storage with a usability mode from
            // DeviceUsableLookUp and replaces the cached one only when it differs.
            if (!Equals(leftHandSet, leftHandSetLed) && leftHandSetLed != null)
            {
                LeftHandSet = leftHandSetLed;
                changed = true;
            }
            
            var mic = Mic;
            var micLed = storage.Microphone
                ?.ToCloudHubLed(speakerMode, storage);

            if (!Equals(mic, micLed) && micLed != null)
            {
                Mic = micLed;
                changed = true;
            }
            
            var rightHandSet = RightHandSet;
            var rightHandsetLed = storage.RightHandset
                ?.ToCloudHubLed(handsetMode, storage);

            if (!Equals(rightHandSet, rightHandsetLed) && rightHandsetLed != null)
            {
                RightHandSet = rightHandsetLed;
                changed = true;
            }

            var oldLeftKeyState = _leftKeyState; 
            var newLeftKeyState = _cloudHubService.FunctionKeyService.LeftFunctionKey?.State;
            // Unlike the device LEDs, a key state that turns null counts as a change and is
            // stored.
            if (!Equals(oldLeftKeyState, newLeftKeyState))
            {
                _leftKeyState = newLeftKeyState;
                changed = true;
            }
            
            var oldMidKeyState = _midKeyState; 
            var newMidKeyState = _cloudHubService.FunctionKeyService.MiddleFunctionKey?.State;
            if (!Equals(oldMidKeyState, newMidKeyState))
            {
                _midKeyState = newMidKeyState;
                changed = true;
            }
            
            var oldRightKeyState = _rightKeyState; 
            var newRightKeyState = _cloudHubService.FunctionKeyService.RightFunctionKey?.State;
            if (!Equals(oldRightKeyState, newRightKeyState))
            {
                _rightKeyState = newRightKeyState;
                changed = true;
            }

            return changed;
        }

        public LedUsbPacket ToCloudHubPacket()
        {
            var packet = new LedUsbPacket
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
            // The commit bit is set after the LED data is filled in.
            packet.Header |= UsbPacketBytes.CommitBit;
            return packet;
        }

        /// <summary>
        /// Looks up the LED setting for a function key state and builds its packet the same way as
        /// a device LED.
        /// </summary>
        private LedDataUsbPacket Generate(FunctionState functionState)
        {
            var setting = CloudHubFunctionLeds[functionState];
            return Generate(setting);
        }

        private LedDataUsbPacket Generate(ICloudHubLed setting)
        {
            // With no end color the LED stays on steadily in its start color (duty 100). With an
            // end color it blinks at duty 50 between the start and end colors.
            var rate = setting.EndColor == null ? 100u : 50u; //50 percent - on half the time
            var blinkColor = setting.EndColor == null
                ? setting.StartColor 
                : setting.EndColor.GetValueOrDefault();
            // A null intensity becomes the default value before the Intensities lookup.
            var intensity = setting.Intensity.GetValueOrDefault();
            return new LedDataUsbPacket()
            {
                Color = 520093696 | Colors[setting.StartColor],
                BlinkColor = 520093696 | Colors[blinkColor],
                BlinkRate = 1,
                DutyCycle = (byte)rate,
                Intensity = Intensities[intensity]
            };
        }

        public void Refresh()
        {
            // Nothing is sent when no device is ready or while the current mode is Pick.
            var isReady = _cloudHubService.IsDeviceReady() && 
                          _cloudHubService.ModeFactory.CurrentMode.Mode != CloudHubMode.Pick;
            if(!isReady)
                return;
                
            var controllers = _cloudHubService.GetDevices();
            foreach (var inputDeviceController in controllers)
            {
                // The packet comes from the storage's Leds item, which may be a different object
                // from this one.
                inputDeviceController.SendToDevice(_cloudHubService.Storage.Leds.ToCloudHubPacket());
            }
        }

        public void RefreshIfSynced()
        {
            var isDirty = Sync(null);
            if(isDirty)
                Refresh();
        }

        /// <summary>
        /// The state is reset even when nothing can be sent, so the cache stays at its defaults
        /// until the next Sync.
        /// </summary>
        public void TurnOff()
        {
            SetToDefault();

            var isReady = _cloudHubService.IsDeviceReady() 
                          && _cloudHubService.ModeFactory.CurrentMode.Mode != CloudHubMode.Pick; 
            if(!isReady)
                return;
                
            var controllers = _cloudHubService.GetDevices();
            foreach (var inputDeviceController in controllers)
            {
                inputDeviceController.SendToDevice(_cloudHubService.Storage.Leds.ToCloudHubPacket());
            }
        }

        /// <summary>
        /// Sends to the given device at once, without the readiness or Pick mode checks used by
        /// Refresh and TurnOff.
        /// </summary>
        public void TurnOffFromTargetDevice(ICloudHubDeviceController device)
        {
            SetToDefault();
            
            device.SendToDevice(_cloudHubService.Storage.Leds.ToCloudHubPacket());
        }
    }
}
