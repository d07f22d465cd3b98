using System;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Hoot;
using C9CallTypes.Hoot.Contracts;
using C9CallTypes.ShoutDown;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.ShoutDown.Contracts;
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Navigators;
using C9CloudHub.Navigators;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Extensions;
using DrameNix.Contracts;
using C9StateMachine;

namespace C9CloudHub.Elements.CallWells
{
    /// <summary>
    /// Wraps a composite item that holds several dial-pad entries and shows one selected entry at a
    /// time, with arrow icons for stepping through them.
    /// </summary>
    public class CompositeCloudHubCallWell : CloudHubCallWellBase<ICompositeCallWellItem>,
        ICloudHubCallWellToggle
    {
        #region Fields

        private readonly ICloudHubService _cloudHubService;
        /// <summary>
        /// Set only at the end of Sync, so the press handlers, volume control, matching and
        /// navigators all act on the selection seen by the last Sync.
        /// </summary>
        private IDialPadItem _selectedItem;
        private bool _hasPrevious;
        private bool _hasNext;

        /// <summary>
        /// True when the composite has at most one entry; a change in this value asks for new
        /// navigators.
        /// </summary>
        private bool _isSingle;

        #endregion

        #region Constructors

        public CompositeCloudHubCallWell(ILogService logService, ICloudHubService cloudHubService,
            ICompositeCallWellItem callWellItem, ITaskFactory taskFactory)
            : base(logService, callWellItem, taskFactory)
        {
            _cloudHubService = cloudHubService;
        }

        #endregion

        #region Logics

        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            // Flags are OR-ed together, so one Sync can request both a UI refresh and a navigator
            // refresh.
            var syncResult = CloudHubCallWellSyncResult.NoRefresh;

            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                syncResult |= CloudHubCallWellSyncResult.RefreshUi;
            }

            // An empty composite also counts as single.
            var isSingle = Underlying.CallWellDisplayItems.Count <= 1;
            if (_isSingle != isSingle)
            {
                _isSingle = isSingle;
                syncResult |= CloudHubCallWellSyncResult.RefreshNavigators;
            }

            if (_isSingle || !IsReady)
            {
                // A UI refresh is asked for only if an arrow was visible before; the arrow fields
                // are then cleared in both cases.
                if (_hasPrevious || _hasNext)
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                _hasPrevious = false;
                _hasNext = false;
                LeftIcon = Icon.BLANK;
                RightIcon = Icon.BLANK;
            }

            var dialPadItem = Underlying.SelectedItem?.Underlying as IDialPadItem;
            if (dialPadItem != null)
            {
                var label = string.Empty;
                var info1 = string.Empty;

                // For a cloud dial tone extension, the texts come from its boxed-on wrapper; when
                // there is no wrapper, both values become null rather than empty.
                if (dialPadItem is ICdtExtensionAppearanceModel ext)
                {
                    label = (ext.BoxedOnWrapper as IDialPadItem)?.ButtonLabel;
                    info1 = (ext.BoxedOnWrapper as IDialPadItem)?.ButtonContentString;
                }
                else
                {
                    label = dialPadItem.ButtonLabel;
                    info1 = dialPadItem.ButtonContentString;
                }

                if (Label != label)
                {
                    Label = label;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                if (Info1 != info1)
                {
                    Info1 = info1;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                // Position text such as "2 of 3" for DisplayNumber 2 among three entries; it is
                // empty when single or not ready.
                var info2 = (_isSingle || !IsReady)
                    ? string.Empty
                    : $"{Underlying.DisplayNumber} of {Underlying.CallWellDisplayItems.Count}";
                if (Info2 != info2)
                {
                    Info2 = info2;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                var info3 = string.Empty;
                if (dialPadItem is ICdtDialPadItem) //Box-on info
                    info3 = "BOX-ON";

                if (Info3 != info3)
                {
                    Info3 = info3;
                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                // Only a change in HasNext or HasPrevious updates its icon: down arrow for next,
                // up arrow for previous, blank otherwise.
                if (_hasNext != Underlying.HasNext)
                {
                    _hasNext = Underlying.HasNext;

                    RightIcon = _hasNext ? Icon.ARROW_DOWN : Icon.BLANK;

                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }

                if (_hasPrevious != Underlying.HasPrevious)
                {
                    _hasPrevious = Underlying.HasPrevious;

                    LeftIcon = _hasPrevious ? Icon.ARROW_UP : Icon.BLANK;

                    syncResult |= CloudHubCallWellSyncResult.RefreshUi;
                }
            }

            // Any change of selection by reference, including to or from null, ends volume mode.
            // Passing the current id, or null when no id exists, makes TryCancelVolumeMode always
            // succeed.
            if (!ReferenceEquals(_selectedItem, dialPadItem))
            {
                //Decline Volume Mode
                TryCancelVolumeMode(CancellationId);
                syncResult |= CloudHubCallWellSyncResult.RefreshUi;
            }

            _selectedItem = dialPadItem;

            return syncResult;
        }

        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (isPressed)
            {
                // Only the press, not the release, acts. The work is queued on the dispatcher, and
                // HasPrevious is read again when it runs, so a stale press at the first entry does
                // nothing.
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Underlying.HasPrevious)
                        Underlying.UpdateSelectedItem(false);
                }));
            }
        }

        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (isPressed)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Underlying.HasNext)
                        Underlying.UpdateSelectedItem(true);
                }));
            }
        }

        /// <summary>
        /// With the base 200 ms ramp and MaxVolume 30, holding the button from 0 reaches the
        /// maximum in 10 steps, about 2 seconds.
        /// </summary>
        protected override int VolumeStep => 3; //Increase/Decrease 3 db per 200ms event Left/right button pressed mode

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The switch reads the selection when the dispatcher runs the action. The first
                // matching case wins, entries of any other type do nothing, and a cloud dial tone
                // extension acts only when it has a boxed-on wrapper.
                switch (_selectedItem)
                {
                    //If current is Hoot, Group, Shout Down on Active State, press key will call invoke
                    //Press Key == HookSwitch
                    case IGroupDialPadItem groupDialPadItem:
                        groupDialPadItem.Invoke(InvokeMode.Automatic, InvokeSource.Hardware);
                        return;
                    case IShoutDownViewModel shoutDown:
                        shoutDown.Invoke(CompositeInvokeMode.Undefined, InvokeSource.Hardware);
                        return;
                    case INonMultiCastHootViewModel hoot:
                        hoot.Invoke(CompositeInvokeMode.Undefined, InvokeSource.Hardware);
                        return;
                    case ICdtExtensionAppearanceModel cdt when cdt.BoxedOnWrapper != null:
                        //Cloud Dial Tone mode one-key box-on
                        ((IUiButtonPressAware)cdt.BoxedOnWrapper).InvokeCommand.Execute(null);
                        break;
                }
            }));

            // Logged at once on every release, whether or not the queued action invokes anything.
            _logService.Kpi("Release key used in active state on CloudHub.");
        }

        public override bool IsMatched(IDialPadItem item)
        {
            // Matches only an item that implements IConnectionUnderlying and is the very instance
            // currently selected.
            return (item as IConnectionUnderlying) is var b &&
                   b != null &&
                   _selectedItem != null && ReferenceEquals(_selectedItem, b);
        }

        public override ICloudHubLed ToCloudHubLed(DeviceUsableMode mode, ICloudHubStorage storage)
        {
            IConnectionState connectionState = null;
            // Reads the live selection from the composite rather than the one cached by the last
            // Sync.
            var underlying = Underlying?.SelectedItem?.Underlying;
            if (underlying != null)
            {
                //if underlying is ShoutDownViewModel, HootViewModel, GroupViewModel
                //Will check the it's state as connected or on hold, then return LED for different colors
                switch (underlying)
                {
                    case ShoutDownViewModel shoutDown:
                        connectionState = shoutDown.ConnectionState;
                        break;
                    case NonMultiCastHootViewModel hoot:
                        connectionState = hoot.ConnectionState;
                        break;
                    case IGroupDialPadItem groupDialPadItem:
                        connectionState = groupDialPadItem.ToGroupConnectionState();
                        break;
                    //CloudDialTone mode.
                    case ICdtExtensionAppearanceModel _:
                        // A cloud dial tone extension is always treated as all-busy, so it shows
                        // Busy whenever the device is usable.
                        connectionState = new CallConnectionState
                        {
                            IsConnectionStateAllBusy = true
                        };
                        break;
                }
            }

            var led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Idle];

            if (mode != DeviceUsableMode.Usable)
            {
                led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Offline];
                return led;
            }

            // With no known connection state, the LED follows the same rule as the base:
            // Highlighted for the preselected or dial pad device, otherwise Idle.
            if (connectionState == null)
            {
                if (storage.PreSelectedDevice == DeviceTarget || storage.DialPadDevice == DeviceTarget)
                    led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Highlighted];
                return led;
            }

            // Any of the three busy, ring or all-busy flags gives Busy; other states stay Idle,
            // and the highlight rule does not apply here.
            if (connectionState.IsConnectionStateIBusy || connectionState.IsConnectionStateRing ||
                connectionState.IsConnectionStateAllBusy)
                led = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Busy];

            return led;
        }

        public override ICloudHubPageNavigators GenerateNavigators()
        {
            // The device navigator appears for a single shout-down entry or for any cloud dial
            // tone extension; every other case gets a blank slot.
            ICloudHubPageNavigator first = _isSingle && _selectedItem is ShoutDownViewModel
                ? CloudHubDeviceNavigator.Instance
                : _selectedItem is ICdtExtensionAppearanceModel
                    ? CloudHubDeviceNavigator.Instance
                    : CloudHubBlankNavigator.Instance;

            // The drop navigator is offered only when there are several entries to step through.
            ICloudHubPageNavigator second = _isSingle
                ? CloudHubBlankNavigator.Instance
                : CloudHubDropNavigator.Instance;

            // The signal navigator appears when the selected entry's reference number is one of
            // the storage's gateway buttons.
            ICloudHubPageNavigator third = _selectedItem != null &&
                                           _cloudHubService.Storage.GatewayButtons.Contains(_selectedItem.C9RefNum)
                ? CloudHubSignalNavigator.Instance
                : CloudHubBlankNavigator.Instance;

            // The third and second navigators are passed in swapped order.
            return new CloudHubPageNavigators(first, third, second);
        }

        #endregion

        #region CloudHub Volume Control

        #region Volume

        /// <summary>
        /// Entry types with no volume report -1.
        /// </summary>
        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            if (_selectedItem is IButtonDialPadItem button)
                return button.GetVolume();

            if (_selectedItem is ICdtExtensionAppearanceModel ext)
                return ext.GetVolume();

            return -1;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            if (_selectedItem is IButtonDialPadItem button)
                button.SetVolume(volume);
            else if (_selectedItem is ICdtExtensionAppearanceModel ext)
                ext.SetVolume(volume);

            // Logged on every ramp step, so holding a button logs about five times a second.
            _logService.Kpi($"Volume {(increasing ? "Up" : "Down")} key pressed in active state on CloudHub");
        }

        protected override int MaxVolume => 30;

        #endregion

        /// <summary>
        /// Not support with Master Volume Control for Group
        /// </summary>
        /// <returns></returns>
        protected override bool CanChangeVolume()
        {
            // Group entries block the ramp, so StartChangingVolume only stops any earlier ramp for
            // them.
            return !(_selectedItem is IGroupDialPadItem); 
        }

        /// <summary>
        /// Toggle Hand set to speaker phone
        /// </summary>
        /// <param name="cloudHubService"></param>
        /// <param name="target"></param>
        public void ToggleDevice(ICloudHubService cloudHubService, AudioDeviceTarget target)
        {
            // Runs on the calling thread, unlike the press handlers. Only a shout-down entry or a
            // boxed-on cloud dial tone extension reacts, and any other selection is ignored.
            if (_selectedItem is ShoutDownViewModel shoutDown)
            {
                shoutDown.InvokeCommand.Execute(target);
            }
            else if (_selectedItem is ICdtExtensionAppearanceModel ext && ext.BoxedOnWrapper != null)
            {
                ((IUiButtonPressAware)ext.BoxedOnWrapper).InvokeCommand.Execute(target);
            }
        }

        #endregion
    }
}
