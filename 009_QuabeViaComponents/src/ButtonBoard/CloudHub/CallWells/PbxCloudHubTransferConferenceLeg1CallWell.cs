/*
 * Drives the hub call-well row for the first, held leg of a PBX transfer or conference, which
 * doubles as a dial-pad entry line. Sync caches readiness, the leg-1 state, and whether the hub
 * dial pad belongs to this well's device and holds digits. That cached dial-pad flag switches the
 * packet layout, the right-hand key action and the right navigator. Pressing a different device's
 * button asks the PBX manager to finish a conference with that device's call. Volume control is
 * switched off for this well.
 */
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.Pbx;
using System;
using System.Text;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
    public class PbxCloudHubTransferConferenceLeg1CallWell : CloudHubCallWellBase<PbxTransferConferenceLeg1CallWellItem>, ICloudHubPbxCallWell, ICloudHubHolding, IDialPadProgressAware
    {
        #region properties
        /// <summary>
        /// Cached values from the last Sync; the packet, key and navigator code read these instead
        /// of live state.
        /// </summary>
        CallUiStates _lastLeg1State;
        bool _isDialPad;
        #endregion

        #region initialziation and finalization
        public PbxCloudHubTransferConferenceLeg1CallWell(ILogService logService, PbxTransferConferenceLeg1CallWellItem callWellItem, ITaskFactory taskFactory)
            : base(logService, callWellItem, taskFactory)
        {

        }
        #endregion
        #region sync
        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            var result = CloudHubCallWellSyncResult.Nothing;
            #region state
            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result |= CloudHubCallWellSyncResult.FullRepaint;
            }

            if (_lastLeg1State != Underlying.Leg1Call.CallState)
            {
                _lastLeg1State = Underlying.Leg1Call.CallState;
                result |= CloudHubCallWellSyncResult.ScreenRepaint;
            }

            // True only when the hub's dial-pad device equals this well's device and the entry is
            // non-empty. An empty entry keeps the blank layout.
            var isDialPad = Underlying.PbxManager.CloudHubService.Storage.DialPadDevice == DeviceTarget && !String.IsNullOrEmpty(Underlying.PbxManager.CloudHubService.Storage.DialPadEntry);
            if (_isDialPad != isDialPad)
            {
                _isDialPad = isDialPad;
                result |= CloudHubCallWellSyncResult.ScreenRepaint;
            }
            #endregion
            return result;
        }
        #endregion
        #region packet
        public override object ToCloudHubPacket(ICloudHubService cloudHubService, int rowNumber)
        {
            // Volume mode takes precedence over the dial-pad and blank layouts.
            if (IsVolumeMode)
            {
                return ToVolumeCloudHubPacket(cloudHubService, rowNumber);
            }
            if (_isDialPad)
            {
                var service = cloudHubService.ButtonStore.GetTraderDialPadService();
                var item = service.GetCallWellDialToneDialPadItem();
                var result = GenerateDialPadCallWellPacket(cloudHubService, rowNumber);
                // The dial progress text is passed with length 20 in the dial-pad layout, but with
                // length 50 when it fills the blank packet's label below.
                result.Info1 = cloudHubService.GetDialPadProgress(DeviceTarget, CONF_TRANSFER_CALLWELL_TEXT).GetBytes(20);
                // If no dial-tone item exists, Info3 is sent as an empty byte array.
                result.Info3 = item?.DialPadButtonPad.SelectedExtension.ExtensionNumber.GetBytes(12) ?? Array.Empty<byte>();
                result.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.MacTagIdle1];
                result.RightIcon = (byte)CloudHubSettings.Icon.Backspace;
                return result;
            }
            var blankPacket = GenerateBlankCallWellPacket(cloudHubService, rowNumber);
            blankPacket.Label = cloudHubService.GetDialPadProgress(DeviceTarget, CONF_TRANSFER_CALLWELL_TEXT).GetBytes(50);
            blankPacket.TextColor = CloudHubSettings.Colors[CloudHubSettings.Color.MacTagIdle1];
            return blankPacket;
        }
        #endregion
        #region navigation
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            _logService.Kpi("Privacy key used on Pbx call on CloudHub.");
        }

        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (!isPressed)
                return;

            // The right key acts as backspace only while the dial pad is active; otherwise the
            // press does nothing.
            if (_isDialPad)
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _logService.Kpi("Backspace key used on CloudHub.");
                    cloudHubService.DialPadDelete(DeviceTarget);
                }));
        }
        #endregion
        #region buttons
        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            // Release clears this device's dial-pad entry and does not release either call leg.
            cloudHubService.ClearDialPad(Underlying.DeviceTarget);
            _logService.Kpi("Release key used on Pbx call on CloudHub.");
        }
        protected override int VolumeStep => 9;
        public void DeviceButtonPressJoin(ICloudHubService cloudHubService, AudioDeviceTarget target)
        {
            // Pressing this well's own device is ignored. Any other device's call is looked up and
            // joined only if CanCompleteConference allows it.
            if (target == DeviceTarget)
                return;
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                var model = Underlying.PbxManager.GetCallModelForDevice(target);
                if (Underlying.PbxManager.CanCompleteConference(model))
                    Underlying.PbxManager.CompleteConference(model, InvokeSource.Button);
            }));
        }
        #endregion
        #region matching
        public override bool IsMatched(IDialPadItem item)
        {
            var call = item as IPbxDialPadItem;
            return call != null && Underlying.Leg1Call == call.CallModel;
        }
        #endregion
        #region navigator
        public override ICloudHubPageNavigators GenerateNavigators()
        {
            var middle = CloudHubBlankNavigator.Instance as ICloudHubPageNavigator;
            // The right key becomes send only while dial-pad digits are pending.
            var right = _isDialPad ? CloudHubSendNavigator.Instance as ICloudHubPageNavigator : CloudHubBlankNavigator.Instance;
            return new CloudHubPageNavigators(CloudHubResumeNavigator.Instance, middle, right);
        }
        #endregion
        #region volume
        /// <summary>
        /// CanChangeVolume returns false for this well; these accessors throw if they are ever
        /// reached.
        /// </summary>
        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            throw new InvalidOperationException();
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            throw new InvalidOperationException();
        }
        protected override int MaxVolume => 100;

        protected override bool CanChangeVolume()
        {
            return false;
        }
        #endregion

        #region pbx call well
        public IPbxManager GetPbxManager()
        {
            return Underlying.PbxManager;
        }

        public ICallModel GetTargetCallModel()
        {
            return Underlying.Leg1Call;
        }

        public bool IsMatched(ICallModel callModel)
        {
            return Underlying.Leg1Call == callModel;
        }

        /// <summary>
        /// This well always reports itself as holding.
        /// </summary>
        public bool IsHolding => true;
        #endregion
    }
}
