/*
 * Maintains three call well slots (microphone, left handset and right handset), each an
 * ICallWellItem that a strategy factory regenerates from the current connections.
 * CalculateCallWellItems rebuilds all three slots and detects which ones changed by comparing
 * references. It then assigns them, so each new item initialises from the one it replaces, and
 * pushes the changed items to the cloud hub. It also updates handset sizing and volume tracking,
 * then reconciles the open dial pad: it publishes a notification, runs a pending dial pad action,
 * closes a dial pad whose slot changed, or refreshes its active calls. OnLogOn seeds every slot
 * from an empty connection list and pushes each one to the hub.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.Pbx.CallWell;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.CallWells;
using DrameNix.Common.DialPadState.UIClickMode;
using System.Linq;
using Prism.Mvvm;
using System.ComponentModel;

namespace QuabeVia.Components.CallWell
{
    public class ButtonDisplayService : BindableBase, IButtonDisplayService, INotifyPropertyChanged
    {
        private readonly ICallWellStrategyFactory _strategyFactory;
        private readonly INotificationService _notificationService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IAudioDeviceVolumeService _audioDeviceVolumeService;
        private readonly IApplicationSizeService _applicationSizeService;
        private ObservableCollection<IActivityDialPadItem> _displayItems;
        private ICallWellItem _leftHandset;
        private ICallWellItem _microphone;
        private ICallWellItem _rightHandset;

        public ButtonDisplayService(ICallWellStrategyFactory strategyFactory, INotificationService notificationService, ICloudHubService cloudHubService, IAudioDeviceVolumeService audioDeviceVolumeService, IApplicationSizeService applicationSizeService)
        {
            _strategyFactory = strategyFactory;
            _notificationService = notificationService;
            _cloudHubService = cloudHubService;
            _audioDeviceVolumeService = audioDeviceVolumeService;
            _applicationSizeService = applicationSizeService;
        }

        public ICallWellItem Microphone
        {
            get { return _microphone; }
            private set
            {
                var oldValue = _microphone;
                // SetProperty returns true only when the value differs; only then does the new
                // item's Initialise run, receiving the item it replaces.
                if (SetProperty(ref _microphone, value)) value.Initialise(oldValue);
            }
        }
        
        public ICallWellItem LeftHandset
        {
            get { return _leftHandset; }
            private set
            {
                var oldValue = _leftHandset;
                if (SetProperty(ref _leftHandset, value)) value.Initialise(oldValue);
            }
        }

        public ICallWellItem RightHandset
        {
            get { return _rightHandset; }
            private set
            {
                var oldValue = _rightHandset;
                if (SetProperty(ref _rightHandset, value)) value.Initialise(oldValue);
            }
        }

        public void CalculateCallWellItems(ITraderDialPadService dialPadService, IList<IConnection> connections, IDialPadActionResult dialPadActionResult)
        {
            // Each slot's current item goes to the factory, so if the factory returns that same
            // instance, the checks below treat the slot as unchanged.
            var microphone = _strategyFactory.GenerateCallWellItem(Microphone, connections, AudioDeviceTarget.Microphone);
            var leftHandset = _strategyFactory.GenerateCallWellItem(LeftHandset, connections, AudioDeviceTarget.LeftHandset);
            var rightHandset = _strategyFactory.GenerateCallWellItem(RightHandset, connections, AudioDeviceTarget.RightHandset);

            // This is reference comparison, so a fresh instance counts as changed even if it holds
            // the same data.
            var micChanged = !ReferenceEquals(microphone, Microphone);
            var leftChanged = !ReferenceEquals(leftHandset, LeftHandset);
            var rightChanged = !ReferenceEquals(rightHandset, RightHandset);

            // Only a slot flipping between StaticWellItem and another item type notifies the size
            // service. Example: left goes from static to non-static while right stays static, so
            // handIsTypeNotMatch is true and handsetInUse is true.
            var handIsTypeNotMatch = (leftHandset is StaticWellItem) != (LeftHandset is StaticWellItem);
            var rightIsTypeNotMatch = (rightHandset is StaticWellItem) != (RightHandset is StaticWellItem);
            var handsetInUse = !(leftHandset is StaticWellItem) || !(rightHandset is StaticWellItem);

            if (handIsTypeNotMatch || rightIsTypeNotMatch)
            {
                _applicationSizeService.UpdateHandsetInUse(handsetInUse);
            }

            // The previous items are captured before the setters below overwrite the fields.
            var preMic = Microphone;
            var preLeft = LeftHandset;
            var preRight = RightHandset;

            // Each setter raises PropertyChanged and initialises the new item from the old one.
            Microphone = microphone;
            LeftHandset = leftHandset;
            RightHandset = rightHandset;
            
            // This runs before the action-result handling, so a dial pad open on a slot that just
            // became static is closed even when an action result follows.
            TryCleanOrphanDialPad(dialPadService, micChanged, preMic, microphone);
            TryCleanOrphanDialPad(dialPadService, leftChanged, preLeft, leftHandset);
            TryCleanOrphanDialPad(dialPadService, rightChanged, preRight, rightHandset);

            // Only changed slots are pushed to the cloud hub.
            UpdateCallWell(Microphone, micChanged);
            UpdateCallWell(LeftHandset, leftChanged);
            UpdateCallWell(RightHandset, rightChanged);

            if(micChanged || leftChanged || rightChanged)
            {
                // Each flag is true for a slot whose item is not static.
                _audioDeviceVolumeService.TrackCallWellVolume(!(Microphone is StaticWellItem), !(LeftHandset is StaticWellItem), !(RightHandset is StaticWellItem));
            }

            // After calculating the CallWell items, handle the abandonment of any open DialPad, either due to a 
            // transfer to an external number or by launching a new call when unable to execute within the same open DialPad.
            if (dialPadActionResult != null)
            {
                // A notification result short-circuits: the message is published and the dial pad
                // action, close and refresh steps below are all skipped.
                if (dialPadActionResult.NotificationActionResult != null)
                {
                    _notificationService.Publish(dialPadActionResult.NotificationActionResult.Message, dialPadActionResult.NotificationActionResult.NotificationLevel);
                    return;
                }

                // For an open consult DialPad, show and highlight the active Leg
                dialPadService.ExecuteOpenDialPadAction(dialPadActionResult, connections);
                // If no cloud dial-tone item sits on the open position, the null-conditional call
                // does nothing.
                var cloudCallWellItemConference = GetAllCallWells().OfType<CloudDialToneCallWellItem>().FirstOrDefault(c => c.DeviceTarget == dialPadService.OpenPosition);
                cloudCallWellItemConference?.SetLegList(false);
                return;
            }

            // The && conditions bind before ||, so this closes the dial pad only when the slot it
            // is open on has changed.
            if (dialPadService.OpenPosition == AudioDeviceTarget.Microphone && micChanged ||
                dialPadService.OpenPosition == AudioDeviceTarget.LeftHandset && leftChanged ||
                dialPadService.OpenPosition == AudioDeviceTarget.RightHandset && rightChanged)
            {
                dialPadService.Close();
                return;
            }

            // A dial pad that stays open and can show active calls gets its list rebuilt from the
            // new connections.
            if (dialPadService.OpenPosition != AudioDeviceTarget.None &&
                dialPadService.DialPadItem is ICallWellDialToneDialPadItem dialPadWell && dialPadWell.CanShowActiveCalls)
            {
                // An open dial pad calls method to update the CallWell, this, in return, 
                // generates a new CallWell line from a KPI call which resets the isSelected 
                // attribute (see GetOldActiveCallItem(...)). This leg invokes the method
                // to update and show the isSelectedLeg in the active calls list. 
                dialPadWell.RefreshActiveCalls(connections, dialPadService.OpenPosition);
            }
        }

        private void TryCleanOrphanDialPad(ITraderDialPadService dialPadService, bool deviceChanged, ICallWellItem preCallWellItem, ICallWellItem callWellItem)
        {
            // The dial pad closes only when the slot changed, its new item is static, and the dial
            // pad is open on that item's device target.
            if (deviceChanged
                && callWellItem is StaticWellItem
                && dialPadService.OpenPosition == callWellItem.DeviceTarget)
            {
                dialPadService.Close();
            }
        }

        /// <summary>
        /// This reads the backing fields in a fixed microphone, left, right order; the items are
        /// null until OnLogOn or the first calculation has filled them.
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

        public ICallWellItem GetCallWellItemByDevice(AudioDeviceTarget device)
        {
            // Any other target, None included, yields null.
            switch (device)
            {
                case AudioDeviceTarget.Microphone:
                    return Microphone;
                case AudioDeviceTarget.LeftHandset:
                    return LeftHandset;
                case AudioDeviceTarget.RightHandset:
                    return RightHandset;
                default:
                    return null;
            }
        }

        public void UpdateIsReady(IConnectionUnderlying underlying)
        {
            // All three slots must already be populated, because each one is dereferenced.
            _microphone.UpdateIsReady(underlying);
            _leftHandset.UpdateIsReady(underlying);
            _rightHandset.UpdateIsReady(underlying);
        }

        public void OnLogOn()
        {
            // With an empty connection list, the factory builds each item as if no calls exist.
            var empty = new List<IConnection>().ToList();

            // The fields are assigned directly, bypassing the setters, so Initialise is not called
            // and PropertyChanged is raised by hand below.
            _microphone = _strategyFactory.GenerateCallWellItem(_microphone, empty, AudioDeviceTarget.Microphone);
            _leftHandset = _strategyFactory.GenerateCallWellItem(_leftHandset, empty, AudioDeviceTarget.LeftHandset);
            _rightHandset = _strategyFactory.GenerateCallWellItem(_rightHandset, empty, AudioDeviceTarget.RightHandset);


            RaisePropertyChanged(nameof(Microphone));
            RaisePropertyChanged(nameof(LeftHandset));
            RaisePropertyChanged(nameof(RightHandset));

            // Unlike UpdateCallWell, this pushes every slot unconditionally.
            _cloudHubService.SetCallWell(_microphone);
            _cloudHubService.SetCallWell(_leftHandset);
            _cloudHubService.SetCallWell(_rightHandset);
        }

        /// <summary>
        /// Yields only the slots holding a PbxCallWellItem, in microphone, left, right order.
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
