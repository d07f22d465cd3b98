/*
 * Keeps the item shown for each of the three audio positions (microphone, left handset, right
 * handset) and reconciles them whenever the connection list changes. CalculateCallWellItems asks
 * the strategy factory for a new item per position and treats a different instance as a change. It
 * then fans that change out: handset-in-use sizing, closing a dial pad left on a now-idle
 * position, pushing changed items to the cloud hub, volume tracking, and finally any pending dial
 * pad action. The three backing fields are the shared state read by the lookup methods, and
 * OnLogOn rebuilds them from an empty connection list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DispatcherProvider.Extensions;
using DrameNix.Common.Extensions;
using DrameNix.Common.Helpers;
using DrameNix.Common.Pbx.Models;
using Prism.Mvvm;

namespace QuabeVia.Components.CallWell
{
    public class ButtonDisplayService : BindableBase, IButtonDisplayService
    {
        private readonly ICallWellStrategyFactory _strategyFactory;
        private readonly ITraderDialPadService _dialPadService;
        private readonly INotificationService _notificationService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IAudioDeviceVolumeService _audioDeviceVolumeService;
        private readonly IApplicationSizeService _applicationSizeService;

        private ObservableCollection<IActivityDialPadItem> _displayItems;

        public ButtonDisplayService(ICallWellStrategyFactory strategyFactory, ITraderDialPadService dialPadService, INotificationService notificationService, ICloudHubService cloudHubService, IAudioDeviceVolumeService audioDeviceVolumeService, IApplicationSizeService applicationSizeService)
        {
            _strategyFactory = strategyFactory;
            _dialPadService = dialPadService;
            _notificationService = notificationService;
            _cloudHubService = cloudHubService;
            _audioDeviceVolumeService = audioDeviceVolumeService;
            _applicationSizeService = applicationSizeService;
        }

        public ITraderDialPadService DialPadService
        {
            get { return _dialPadService; }
        }

        private ICallWellItem _microphone;
        public ICallWellItem Microphone
        {
            get { return _microphone; }
            private set
            {
                // The replaced item is handed to Initialise on the new one. This runs only when
                // SetProperty reports a different reference, so assigning the same item again does
                // nothing.
                var previous = _microphone;
                if (SetProperty(ref _microphone, value))
                {
                    value.Initialise(previous);
                }
            }
        }

        private ICallWellItem _leftHandset;
        public ICallWellItem LeftHandset
        {
            get { return _leftHandset; }
            private set
            {
                var previous = _leftHandset;
                if (SetProperty(ref _leftHandset, value))
                {
                    value.Initialise(previous);
                }
            }
        }

        private ICallWellItem _rightHandset;
        public ICallWellItem RightHandset
        {
            get { return _rightHandset; }
            private set
            {
                var previous = _rightHandset;
                if (SetProperty(ref _rightHandset, value))
                {
                    value.Initialise(previous);
                }
            }
        }

        /// <summary>
        /// The factory gets the current item for each position and the full connection list.
        /// Returning the same instance means nothing changed for that position, which is what the
        /// ReferenceEquals checks below rely on.
        /// </summary>
        public void CalculateCallWellItems(IList<IConnection> connections, IDialPadActionResult dialPadActionResult)
        {
            var micDisplay = _strategyFactory.GenerateCallWellItem(Microphone, connections, AudioDeviceTarget.Microphone);
            var leftDisplay = _strategyFactory.GenerateCallWellItem(LeftHandset, connections, AudioDeviceTarget.LeftHandset);
            var rightDisplay = _strategyFactory.GenerateCallWellItem(RightHandset, connections, AudioDeviceTarget.RightHandset);

            var micChanged = !ReferenceEquals(micDisplay, Microphone);
            var leftChanged = !ReferenceEquals(leftDisplay, LeftHandset);
            var rightChanged = !ReferenceEquals(rightDisplay, RightHandset);

            // True when either handset switches between a StaticWellItem and any other item.
            // Example: left was static and the new left is not, so handsetType and handsetInUse
            // are both true and the size service is told a handset is in use. If both handsets
            // keep their kind, no call is made.
            var handsetType = (leftDisplay is StaticWellItem) != (LeftHandset is StaticWellItem) ||
                              (rightDisplay is StaticWellItem) != (RightHandset is StaticWellItem);

            var handsetInUse = !(leftDisplay is StaticWellItem) || !(rightDisplay is StaticWellItem);
            if (handsetType)
            {
                _applicationSizeService.UpdateHandsetInUse(handsetInUse);
            }

            // The old items are captured before the assignments below overwrite the properties.
            var previousMicrophone = Microphone;
            var previousLeftHandset = LeftHandset;
            var previousRightHandset = RightHandset;
            
            // Each setter calls Initialise on the new item with the old one, but only when the
            // reference changed.
            Microphone = micDisplay;
            LeftHandset = leftDisplay;
            RightHandset = rightDisplay;


            // Runs before the cloud hub update and the dial pad logic, so a dial pad left open on
            // a position that has just become static is closed first.
            TryCleanOrphanDialPad(micChanged, previousMicrophone, micDisplay);
            TryCleanOrphanDialPad(leftChanged, previousLeftHandset, leftDisplay);
            TryCleanOrphanDialPad(rightChanged, previousRightHandset, rightDisplay);

            // Only positions whose item changed are pushed to the cloud hub.
            UpdateCallWell(Microphone, micChanged);
            UpdateCallWell(LeftHandset, leftChanged);
            UpdateCallWell(RightHandset, rightChanged);

            // Volume tracking gets one flag per position, true when that position holds a
            // non-static item.
            if (micChanged || leftChanged || rightChanged)
            {
                _audioDeviceVolumeService.TrackCallWellVolume(
                                                              !(Microphone is StaticWellItem),
                                                              !(LeftHandset is StaticWellItem),
                                                              !(RightHandset is StaticWellItem));
            }
            // A notification result takes precedence: its message is published and the method
            // returns without executing the dial pad action. Otherwise the action runs with the
            // same connections, and then the cloud dial tone item at the open position rebuilds
            // its leg list.
            if (dialPadActionResult != null)
            {
                if (dialPadActionResult.NotificationActionResult != null)
                {
                    _notificationService.Publish(dialPadActionResult.NotificationActionResult.Message, dialPadActionResult.NotificationActionResult.NotificationLevel);    
                    return;
                }
                _dialPadService.ExecuteOpenDialPadAction(dialPadActionResult, connections);
                NotifyCallWellDialPadAction();
            }
            else
            {
                // With no action result, a dial pad open on a position whose item just changed is
                // closed. If it is open on an unchanged position and shows a dial tone item that
                // can list active calls, that list is refreshed from the new connections.
                if (_dialPadService.OpenPosition == AudioDeviceTarget.Microphone && micChanged ||
                    _dialPadService.OpenPosition == AudioDeviceTarget.LeftHandset && leftChanged ||
                    _dialPadService.OpenPosition == AudioDeviceTarget.RightHandset && rightChanged)
                {
                    _dialPadService.Close();
                }
                else if (_dialPadService.OpenPosition != AudioDeviceTarget.None)
                {
                    if (_dialPadService.DialPadItem is CallWellDialToneDialPadItem callWellDialToneDialPadItem && callWellDialToneDialPadItem.CanShowActiveCalls)
                    {
                        callWellDialToneDialPadItem.RefreshActiveCalls(connections, _dialPadService.OpenPosition);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the cloud dial tone item, if any, whose device matches the dial pad's open
        /// position. When there is none, nothing happens.
        /// </summary>
        private void NotifyCallWellDialPadAction()
        {
            var cloudDialToneCallWellItem = GetAllCallWells().OfType<CloudDialToneCallWellItem>().FirstOrDefault(c => c.DeviceTarget == _dialPadService.OpenPosition);
            cloudDialToneCallWellItem?.SetLegList();
        }

        /// <summary>
        /// Closes the dial pad only when three things hold: this position changed, it now holds a
        /// StaticWellItem, and the dial pad is open on that same device.
        /// </summary>
        private void TryCleanOrphanDialPad(bool deviceChanged, ICallWellItem preCallWellItem, ICallWellItem callWellItem)
        {
            if (deviceChanged && 
                callWellItem is StaticWellItem && 
                _dialPadService.OpenPosition == callWellItem.DeviceTarget)
            {
                //In case the device is closed and the dialPad opened 
                // for that device but there is not any running connection (Orphan)
                _dialPadService.Close();
            }
        }

        /// <summary>
        /// Yields the backing fields in microphone, left, right order, including any that are still
        /// null.
        /// </summary>
        public IEnumerable<ICallWellItem> GetAllCallWells()
        {
            yield return _microphone;
            yield return _leftHandset;
            yield return _rightHandset;
        }

        private void UpdateCallWell(ICallWellItem callWellItem, bool changed)
        {
            if (!changed)
            {
                return;
            }
            _cloudHubService.SetCallWell(callWellItem);
        }

        /// <summary>
        /// AudioDeviceTarget.None, or any value not listed, returns null.
        /// </summary>
        public ICallWellItem GetCallWellItemByDevice(AudioDeviceTarget device)
        {
            switch (device)
            {
                case AudioDeviceTarget.Microphone:
                    return Microphone;
                case AudioDeviceTarget.LeftHandset:
                    return LeftHandset;
                case AudioDeviceTarget.RightHandset:
                    return RightHandset;
            }

            return null;
        }

        public void UpdateIsReady(IConnectionUnderlying underlying)
        {
            _microphone.UpdateIsReady(underlying);
            _leftHandset.UpdateIsReady(underlying);
            _rightHandset.UpdateIsReady(underlying);
        }

        /// <summary>
        /// Rebuilds all three items from an empty connection list. The fields are assigned directly
        /// rather than through the setters, so Initialise is not called and change notification is
        /// raised explicitly afterwards. Every item is then pushed to the cloud hub whether or not
        /// it changed.
        /// </summary>
        public void OnLogOn()
        {
            var list = Enumerable.Empty<IConnection>().ToList();
            
            _microphone = _strategyFactory.GenerateCallWellItem(_microphone, list, AudioDeviceTarget.Microphone);
            _leftHandset = _strategyFactory.GenerateCallWellItem(_leftHandset, list, AudioDeviceTarget.LeftHandset);
            _rightHandset = _strategyFactory.GenerateCallWellItem(_rightHandset, list, AudioDeviceTarget.RightHandset);

            RaisePropertyChanged(nameof(Microphone));
            RaisePropertyChanged(nameof(LeftHandset));
            RaisePropertyChanged(nameof(RightHandset));

            _cloudHubService.SetCallWell(_microphone);
            _cloudHubService.SetCallWell(_leftHandset);
            _cloudHubService.SetCallWell(_rightHandset);
        }

        /// <summary>
        /// Yields, in microphone, left, right order, only the positions whose item is a
        /// PbxCallWellItem; other items are skipped.
        /// </summary>
        private IEnumerable<PbxCallWellItem> PbxCallWellItem()
        {
            if (Microphone is PbxCallWellItem microphone)
            {
                yield return microphone;
            }
            if (LeftHandset is PbxCallWellItem leftHandset)
            {
                yield return leftHandset;
            }
            if (RightHandset is PbxCallWellItem rightHandset)
            {
                yield return rightHandset;
            }
        }
    }
}
