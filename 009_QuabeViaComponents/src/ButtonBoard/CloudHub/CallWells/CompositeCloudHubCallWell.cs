/*
 * Call well for a composite item that cycles through several dial pad entries. Sync copies the
 * underlying's readiness, the selected entry's label and content, an "n of m" position and a
 * BOX-ON marker into the base display fields. It returns flags saying what must be redrawn. Left
 * and right presses move the selection on the dispatcher, and release invokes the selected entry
 * according to its type. Navigators, volume and device toggling all use _selectedItem as cached by
 * the last Sync, so they reflect a new selection only after Sync has run.
 */
using QuabeVia.Components.DialBoard.Button;
using System;
using System.Linq;
using System.Windows;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.CallWell;
using C9Logging.Contracts;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Group.Contracts;
using C9CallTypes.ShoutDown.Contracts;
using C9CallTypes.ShoutDown;

namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
    public class CompositeCloudHubCallWell : CloudHubCallWellBase<CompositeCallWellItem>, ICloudHubCallWellToggle
    {
        /// <summary>
        /// Kept because GenerateNavigators has no service parameter.
        /// </summary>
        readonly ICloudHubService _cloudHubService;
        /// <summary>
        /// Cached by Sync. Every other member reads this copy rather than the underlying's current
        /// selection.
        /// </summary>
        IDialPadItem _selectedItem;
        bool _hasPrevious;
        bool _hasNext;
        /// <summary>
        /// True when there are at most one display items. It hides the arrows and the position
        /// text.
        /// </summary>
        bool _isSingle;

        public CompositeCloudHubCallWell(
            ILogService logService,
            ICloudHubService cloudHubService,
            CompositeCallWellItem callWellItem,
            ITaskFactory taskFactory)
            : base(logService, callWellItem, taskFactory)
        {
            _cloudHubService = cloudHubService;
        }

        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            // Flags are OR'ed together, and Nothing means no redraw is needed.
            var result = CloudHubCallWellSyncResult.Nothing;
            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result = result | CloudHubCallWellSyncResult.DisplayItem;
            }
            // An empty list also counts as single.
            var isSingle = Underlying.CallWellDisplayItems.Count <= 1;
            if (_isSingle != isSingle)
            {
                _isSingle = isSingle;
                result = result | CloudHubCallWellSyncResult.Navigators | CloudHubCallWellSyncResult.DisplayItem;
            }

            // When single or not ready, the arrows are cleared. A redraw is requested only if
            // arrows had been shown.
            if (_isSingle || !IsReady)
            {
                if (_hasPrevious || _hasNext)
                    result = result | CloudHubCallWellSyncResult.DisplayItem;
                this._hasPrevious = false;
                this._hasNext = false;
                LeftIcon = CloudHubSettings.Icon.Clear;
                RightIcon = CloudHubSettings.Icon.Clear;
            }
            // If the selection is null or not an IDialPadItem, the display fields keep their
            // previous values.
            var selectedValue = Underlying.SelectedItem?.Underlying as IDialPadItem;
            if (selectedValue != null)
            {
                string label = String.Empty;
                string buttonContentString = String.Empty;

                // A CDT extension appearance takes its text from its boxed-on wrapper. Without a
                // wrapper, both strings become null.
                var posCopy = selectedValue as ICdtExtensionAppearanceModel;
                if (posCopy != null)
                {
                    label = posCopy.BoxedOnWrapper?.ButtonLabel;
                    buttonContentString = posCopy.BoxedOnWrapper?.ButtonContentString;
                }
                else
                {
                    label = selectedValue.ButtonLabel;
                    buttonContentString = selectedValue.ButtonContentString;
                }
               
                if (Label != label)
                {
                    Label = label;
                    result = result | CloudHubCallWellSyncResult.DisplayItem;
                }
                if (Info1 != buttonContentString)
                {
                    Info1 = buttonContentString;
                    result = result | CloudHubCallWellSyncResult.DisplayItem;
                }

                // Example: DisplayNumber 2 with 5 items gives "2 of 5". The text is empty when
                // single or not ready.
                var info = _isSingle || !IsReady
                ? String.Empty
                : string.Format("{0} of {1}",
                    Underlying.DisplayNumber,
                    Underlying.CallWellDisplayItems.Count);

                if (Info2 != info)
                {
                    Info2 = info;
                    result = result | CloudHubCallWellSyncResult.DisplayItem;
                }
     
                var boxon = String.Empty;
                if (selectedValue is ICdtDialPadItem)
                {
                    boxon = "BOX-ON";
                }

                if (Info3 != boxon)
                {
                    Info3 = boxon;
                    result = result | CloudHubCallWellSyncResult.DisplayItem;
                }

                // Arrow icons change only when HasNext or HasPrevious changes, so an unchanged
                // state requests no redraw.
                if (_hasNext != Underlying.HasNext)
                {
                    _hasNext = Underlying.HasNext;
                    RightIcon = _hasNext ? CloudHubSettings.Icon.TRIANGLE_RT
                        : CloudHubSettings.Icon.Clear;
                    result = result | CloudHubCallWellSyncResult.DisplayItem;
                }
                if (_hasPrevious != Underlying.HasPrevious)
                {
                    _hasPrevious = Underlying.HasPrevious;
                    LeftIcon = _hasPrevious ? CloudHubSettings.Icon.TRIANGLE_LT
                        : CloudHubSettings.Icon.Clear;
                    result = result | CloudHubCallWellSyncResult.DisplayItem;
                }
            }
            // Any change of selection, including to or from null, ends volume mode and requests
            // ToggleMode. Passing the current CancellationId makes that cancel unconditional.
            if (_selectedItem != selectedValue)
            {
                TryCancelVolumeMode(CancellationId);
                result = result | CloudHubCallWellSyncResult.ToggleMode;
            }
            _selectedItem = selectedValue;

            return result;
        }

        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (isPressed)
            {
                // Only the press is acted on. HasPrevious is checked when the queued action runs,
                // not at press time.
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Underlying.HasPrevious)
                    {
                        Underlying.UpdateSelectedItem(false);
                    }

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
                    {
                        Underlying.UpdateSelectedItem(true);
                    }

                }));
            }
        }

        /// <summary>
        /// With MaxVolume 30, a hold starting from 0 reaches the top in ten 200 ms steps.
        /// </summary>
        protected override int VolumeStep => 3;

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Reads the selection when the queued action runs. The type tests go in order and
                // the first match wins. Group items use the dial pad InvokeMode, while shout-down
                // and hoot use CompositeInvokeMode.
                var dialPadItem = _selectedItem;
                var groupDialPadItem = dialPadItem as IGroupDialPadItem;
                if (groupDialPadItem != null)
                {
                    groupDialPadItem.Invoke(DrameNix.Common.DialPadState.InvokeMode.HandleOrDrop, InvokeSource.Button);
                    return;
                }
                var shoutDownViewModel = dialPadItem as IShoutDownViewModel;
                if (shoutDownViewModel != null)
                {
                    shoutDownViewModel.Invoke(CompositeInvokeMode.HandleOrDrop, InvokeSource.Button);
                    return;
                }
                var hootViewModel = dialPadItem as INonMultiCastHootViewModel;
                if (hootViewModel != null)
                {
                    hootViewModel.Invoke(CompositeInvokeMode.HandleOrDrop, InvokeSource.Button);
                    return;
                }
                var posCopy = dialPadItem as ICdtExtensionAppearanceModel;
                if (posCopy?.BoxedOnWrapper != null)
                {
                    posCopy.BoxedOnWrapper.InvokeCommand.Execute(null);
                }
            }));
            // Logged on every call, before the queued action runs, even if no type matches.
            _logService.Kpi("Release key used in active state on CloudHub.");
        }

        public override bool IsMatched(IDialPadItem item)
        {
            // The item must implement IConnectionUnderlying and be the same reference as the
            // cached selection.
            IConnectionUnderlying underlying = item as IConnectionUnderlying;
            return (underlying != null && _selectedItem != null && _selectedItem == underlying);
        }
        public override ICloudHubPageNavigators GenerateNavigators()
        {
            // Device navigation appears for a single shout-down or for any CDT extension
            // appearance. Drop appears only when there are several items, and signal only when the
            // selection's C9RefNum is among the gateway buttons.
            ICloudHubPageNavigator left = _isSingle && _selectedItem is ShoutDownViewModel ? CloudHubDeviceNavigator.Instance
                : _selectedItem is CdtExtensionAppearanceModel ? CloudHubDeviceNavigator.Instance
                : CloudHubBlankNavigator.Instance;

            ICloudHubPageNavigator middle = _isSingle ? CloudHubBlankNavigator.Instance : CloudHubDropNavigator.Instance;
            ICloudHubPageNavigator right = _selectedItem != null && _cloudHubService.Storage.GatewayButtons.Contains(_selectedItem.C9RefNum) ? CloudHubSignalNavigator.Instance
                : CloudHubBlankNavigator.Instance;


            return new CloudHubPageNavigators(left, right, middle);
        }

        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            var volumeControl = _selectedItem as IButtonDialPadItem;
            if (volumeControl != null)
            {
                return volumeControl.GetVolume();
            }
            var posCopy = _selectedItem as ICdtExtensionAppearanceModel;
            if (posCopy != null)
            {
                return posCopy.GetVolume();
            }

            // Neither volume type gives -1. A hold upward then computes -1 + 3 = 2 for the first
            // step.
            return -1;
        }

        /// <summary>
        /// The button dial pad interface is tried first. The KPI line is logged even when neither
        /// type matches.
        /// </summary>
        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            var volumeControl = _selectedItem as IButtonDialPadItem;
            if (volumeControl != null)
            {
                volumeControl.SetVolume(volume);
            }
            else
            {
                var posCopy = _selectedItem as ICdtExtensionAppearanceModel;
                if (posCopy != null)
                {
                    posCopy.SetVolume(volume);
                }
            }
            _logService.Kpi($"Volume {(increasing ? "Up" : "Down")} key pressed in active state on CloudHub");
        }

        protected override int MaxVolume => 30;

        protected override bool CanChangeVolume()
        {
            // For group items, StartChangingVolume starts no loop.
            return !(_selectedItem is IGroupDialPadItem);
        }
        /// <summary>
        /// Passes the target as the command parameter. Selections of other types are ignored.
        /// </summary>
        public void ToggleDevice(ICloudHubService cloudHubService, AudioDeviceTarget target)
        {
            var shoutDownViewModel = _selectedItem as ShoutDownViewModel;
            if (shoutDownViewModel != null)
            {
                shoutDownViewModel.InvokeCommand.Execute(target);
                return;
            }
            var posCopy = _selectedItem as CdtExtensionAppearanceModel;
            if (posCopy?.BoxedOnWrapper != null)
            {
                posCopy.BoxedOnWrapper.InvokeCommand.Execute(target);
            }
        }
    }
}
