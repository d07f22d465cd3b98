/*
 * Drives one hub call-well row for the second leg of a PBX transfer or conference, showing that
 * leg's contact, number, privacy and mute state. Sync copies state from the wrapped item's leg-2
 * call into the well's display properties and returns flags saying how much of the hub must
 * repaint. The leg-2 state cached in Sync also picks the middle navigator in GenerateNavigators,
 * so Sync should run before it. Key presses are marshalled onto the hub dispatcher and act on the
 * PBX manager against the leg-2 call, and volume reads and writes go to that call.
 */
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.Pbx;
using System;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
    public class PbxCloudHubTransferConferenceCallWell : CloudHubCallDurationAwareCallWellBase<PbxTransferConferenceCallWellItem>, ICloudHubPbxCallWell, ICloudHubPrivacyAware, ICloudHubMuteable
    {
        #region fields
        /// <summary>
        /// Leg-2 call state seen by the last Sync; GenerateNavigators reads it instead of the live
        /// call.
        /// </summary>
        CallUiStates _lastLeg2State;
        #endregion

        #region properties
        public bool IsPrivate { get; private set; }
        public bool IsMuted { get; private set; }
        #endregion

        #region initialization and finalization
        public PbxCloudHubTransferConferenceCallWell(ILogService logService, PbxTransferConferenceCallWellItem callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory)
            : base(logService, callWellItem, cloudHubService, taskFactory)
        {
            // IsMuted is still false here, so the well starts with the MicOff icon. In this class
            // a muted call shows MicOn.
            RightIcon = IsMuted ? CloudHubSettings.Icon.MicOn : CloudHubSettings.Icon.MicOff;
        }
        #endregion

        #region sync
        /// <summary>
        /// Result flags are OR-ed together, so one pass can report both ScreenRepaint and
        /// FullRepaint. If the leg-2 call is missing or its underlying object is not an ICallModel,
        /// only readiness is compared.
        /// </summary>
        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            var result = CloudHubCallWellSyncResult.Nothing;

            #region state
            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result |= CloudHubCallWellSyncResult.FullRepaint;
            }
            var call = Underlying.Leg2Call?.Underlying as ICallModel;
            if (call != null)
            {
                // A leg-2 state change only asks for a screen repaint, because it affects
                // navigators rather than the well's own text.
                if (call.CallState != _lastLeg2State)
                {
                    _lastLeg2State = call.CallState;
                    result |= CloudHubCallWellSyncResult.ScreenRepaint;
                }
                if (Label != call.ContactName)
                {
                    Label = call.ContactName;
                    result |= CloudHubCallWellSyncResult.FullRepaint;
                }
                // Privacy is tracked only when the hub storage allows toggling it; otherwise
                // IsPrivate and LeftIcon keep their earlier values.
                if (cloudHubService.Storage.CanToggleC2CPrivacy)
                {
                    var isPrivate = Underlying.Leg2Call.IsPrivacyOn;
                    LeftIcon = IsPrivate ? CloudHubSettings.Icon.PrivacyOn : CloudHubSettings.Icon.PrivacyOff;
                    if (IsPrivate != isPrivate)
                    {
                        IsPrivate = isPrivate;
                        LeftIcon = IsPrivate ? CloudHubSettings.Icon.PrivacyOn : CloudHubSettings.Icon.PrivacyOff;
                        result |= CloudHubCallWellSyncResult.FullRepaint;
                    }
                }
                if (IsMuted != call.IsMuted)
                {
                    IsMuted = call.IsMuted;
                    RightIcon= IsMuted ? CloudHubSettings.Icon.MicOn : CloudHubSettings.Icon.MicOff;
                    result |= CloudHubCallWellSyncResult.FullRepaint;
                }
                var info1 = call.ConnectedNumber.CallWellDisplayNumber(call.DialedNumber, call.IsConference);
                if (Info1 != info1)
                {
                    Info1 = info1;
                    result |= CloudHubCallWellSyncResult.FullRepaint;
                }
                // The extension plus instance suffix is shown only while ready; otherwise Info3 is
                // cleared.
                var info3 = IsReady ? call.Extension + call.ExtendedSipInstances.InstanceConverter(call.CallInstanceId, call.NonCiscoDisplayInstanceId) : string.Empty;
                if (Info3 != info3)
                {
                    Info3 = info3;
                    result |= CloudHubCallWellSyncResult.FullRepaint;
                }
            }
            #endregion
            
            return result;
        }
        #endregion
        #region navigation
        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            // Privacy toggles only on the press edge and only for a Cisco hub. The request goes
            // through the dispatcher, so it runs later on that thread.
            if (isPressed && cloudHubService.Storage.IsCisco)
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() => Underlying.PbxManager.TogglePrivacy()));

            _logService.Kpi("Privacy key used on Pbx call on CloudHub.");
        }
        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
            if (!isPressed)
                return;

            // CanMute is checked inside the dispatched action, so it sees the call state at the
            // time the action runs.
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() => 
            { 
                if (Underlying.Leg2Call.CanMute())
                    Underlying.PbxManager.ToggleMute(Underlying.Leg2Call);
            }));

            _logService.Kpi("Mute key used on pbx call on CloudHub.");
        }
        /// <summary>
        /// Volume step for the base class; volume itself lives on the leg-2 call, capped by
        /// MaxVolume below.
        /// </summary>
        protected override int VolumeStep => 9;
        #endregion
        #region buttons
        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Leg2Connection must be a PbxConnection, or the cast throws inside the dispatched
                // action. In RestBackup mode the release goes ahead without asking CanHangUpLeg2.
                if (((PbxConnection)Underlying.Leg2Connection).InvokeMode == PbxInvokeMode.RestBackup || Underlying.PbxManager.CanHangUpLeg2(Underlying.Leg2Call))
                    Underlying.PbxManager.ReleasePbx(Underlying.Leg2Call, InvokeSource.Button);
            }));

            _logService.Kpi("Release key used on Pbx call on CloudHub.");
        }
        #endregion

        #region matching
        public override bool IsMatched(IDialPadItem item)
        {
            var call = item as IPbxDialPadItem;
            // Either leg's dial-pad item matches this well, unlike IsMatched(ICallModel), which
            // only accepts leg 2.
            return call != null && (call.CallModel == Underlying.Leg2Call || call.CallModel == Underlying.Leg1Call);
        }
        #endregion

        #region navigators
        public override ICloudHubPageNavigators GenerateNavigators()
        {
            // Example: with leg 1 in PbxTransferHeld and leg 2 in Hold or Pbx, the middle
            // navigator is merge-transfer. With leg 1 in PbxTransferHeld and leg 2 in any other
            // state, it is blank. With leg 1 in another state, leg 2 in Hold gives
            // merge-conference and anything else gives blank.
            var middle = Underlying.Leg1Call.CallState == CallUiStates.PbxTransferHeld ?
                                    (_lastLeg2State == CallUiStates.Hold || _lastLeg2State == CallUiStates.Pbx) ? 
                                        CloudHubMergeTransferNavigator.Instance as ICloudHubPageNavigator :
                                        CloudHubBlankNavigator.Instance :
                                           _lastLeg2State == CallUiStates.Hold ? 
                                                CloudHubMergeConferenceNavigator.Instance : 
                                                CloudHubBlankNavigator.Instance;
            return new CloudHubPageNavigators(CloudHubResumeNavigator.Instance, middle, CloudHubBlankNavigator.Instance);
        }
        #endregion
        #region volume
        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            return Underlying.Leg2Call.Volume;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            Underlying.Leg2Call.Volume = volume;
            _logService.Kpi("Volume " + (increasing ? "Up" : "Down") + " key pressed in active state on CloudHub");
        }
        protected override int MaxVolume => 100;
        #endregion

        #region pbx call well
        public IPbxManager GetPbxManager()
        {
            return Underlying.PbxManager;
        }

        public ICallModel GetTargetCallModel()
        {
            // The target is leg 1, even though this well displays and matches leg 2.
            return Underlying.Leg1Call;
        }

        public bool IsMatched(ICallModel callModel)
        {
            return Underlying.Leg2Call == callModel;
        }
        #endregion
    }
}
