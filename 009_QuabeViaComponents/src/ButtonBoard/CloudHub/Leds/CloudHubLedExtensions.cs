/*
 * Works out the LED setting for a CloudHub call well in two steps. GetCallWellConnectionState
 * picks a connection state from the well's concrete type and underlying model. GenerateFromState
 * then maps that state, together with the device mode, the mute flag and the preselect/dial pad
 * ownership held in storage, to one entry of CloudHubSettings.CloudHubLeds. ToCloudHubLed chains
 * the two steps and carries the isResume flag from the first into the second.
 */
using DrameNix.Common.Components.Audio;
using C9StateMachine;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.DialBoard.Button;
using C9CallTypes.Hoot;
using C9CallTypes.ShoutDown;

namespace QuabeVia.Components.ButtonBoard.CloudHub.Leds
{
    public static class CloudHubLedExtensions
    {
        public static ICloudHubLed ToCloudHubLed(this ICloudHubCallWell callWell, DeviceUsableMode mode, ICloudHubStorage storage)
        {
            bool isResume;
            return (ICloudHubLed) GenerateFromState(callWell.GetCallWellConnectionState(out isResume), mode, callWell, isResume, storage);
        }

        /// <summary>
        /// Returns null when the well is null, not ready, of an unlisted type, or when its
        /// underlying model does not fit the pattern. isResume stays false except in the ring-down
        /// and PBX cases.
        /// </summary>
        public static IConnectionState GetCallWellConnectionState(this ICloudHubCallWell callWell, out bool isResume)
        {
            isResume = false;
            IConnectionState result = null;

            if (callWell != null && callWell.IsReady)
            {
                switch (callWell)
                {
                    // For a composite well, the state comes from the model behind its selected
                    // item. An item with no underlying model gives null.
                    case CompositeCloudHubCallWell compositeCloudHubCallWell:
                        var selectLed = compositeCloudHubCallWell.Underlying?.SelectedItem?.Underlying;
                        if (selectLed == null)
                            break;
                        switch (selectLed)
                        {
                            case ShoutDownViewModel _:
                                var shoutDownViewModel = (ShoutDownViewModel)selectLed;
                                result = shoutDownViewModel.ConnectionState;
                                break;
                            case NonMultiCastHootViewModel _:
                                var nonMultiCastHootViewModel = (NonMultiCastHootViewModel) selectLed;
                                result = nonMultiCastHootViewModel.ConnectionState;
                                break;
                            case Group _:
                                var group = (Group) selectLed;
                                result = group.ToGroupConnectionState();
                                break;
                            // A CDT extension inside a composite has no state of its own here, so
                            // an all-busy state is built. GenerateFromState turns that into the
                            // DisconnectLine LED.
                            case ICdtExtensionAppearanceModel _:
                                result = new CallConnectionState {IsConnectionStateAllBusy = true};
                                break;
                        }

                        break;
                    case RingDownCloudHubCallWell ringDownCloudHubCallWell:
                        var ringDownViewModel = ringDownCloudHubCallWell.Underlying.Button;
                        if (ringDownViewModel == null)
                            break;
                        // A ring-down call the user had put on hold reports resume.
                        // GenerateFromState lights that as DisconnectLine even when the current
                        // state is idle.
                        isResume = ringDownViewModel.PreviousState.IsIHold;
                        result = ringDownViewModel.ConnectionState;
                        break;

                    case IntercomCloudHubCallWell intercomCloudHubCallWell
                        when intercomCloudHubCallWell.Underlying.Button is IntercomViewModelBase intercomViewModelBase:
                        result = intercomViewModelBase.ConnectionState;
                        break;

                    // The PBX cases hand the manager's registration flag to ToPbxConnectionState,
                    // which also sets isResume.
                    case PbxCloudHubCallWell pbxCloudHubCallWell
                        when pbxCloudHubCallWell.Underlying.DisplayedCall is CallModel call:
                        result = call.ToPbxConnectionState(out isResume, pbxCloudHubCallWell.GetPbxManager().IsRegistered);
                        break;

                    // Transfer/conference wells read Leg2, and the separate Leg1 wells read Leg1.
                    // GenerateFromState later gives the Leg1 wells MessageWaiting.
                    case PbxCloudHubTransferConferenceCallWell pbxCloudHubTransferConferenceCallWell
                        when pbxCloudHubTransferConferenceCallWell.Underlying.Leg2Call is CallModel call2:
                        result = call2.ToPbxConnectionState(out isResume,
                            pbxCloudHubTransferConferenceCallWell.GetPbxManager().IsRegistered);
                        break;

                    case PbxCloudHubTransferConferenceLeg1CallWell pbxCloudHubTransferConferenceLeg1CallWell
                        when pbxCloudHubTransferConferenceLeg1CallWell.Underlying.Leg1Call is CallModel call1:
                        result = call1.ToPbxConnectionState(out isResume,
                            pbxCloudHubTransferConferenceLeg1CallWell.GetPbxManager().IsRegistered);
                        break;

                    case CloudDialToneCloudHubCallWell cloudDialToneCloudHubCallWell
                        when cloudDialToneCloudHubCallWell.Underlying.LineAppearance is CdtExtensionAppearanceModel
                            extensionAppearanceModel:
                        result = extensionAppearanceModel.ToCdtConnectionState(extensionAppearanceModel.CdtManager);
                        break;

                    case CloudDialToneCloudHubUnsupervisedConferenceCallWell
                        cloudDialToneCloudHubUnsupervisedConferenceCallWell
                        when
                        cloudDialToneCloudHubUnsupervisedConferenceCallWell.Underlying.LineAppearance is CdtExtensionAppearanceModel
                            cdtExtensionAppearanceModel:
                        result = cdtExtensionAppearanceModel.ToCdtConnectionState(cdtExtensionAppearanceModel.CdtManager);
                        break;

                    // The CDT transfer/conference legs use the model's State directly, unlike the
                    // single-line CDT wells, which call ToCdtConnectionState.
                    case CloudDialToneCloudHubTransferConferenceCallWell
                        cloudDialToneCloudHubTransferConferenceCallWell
                        when
                        cloudDialToneCloudHubTransferConferenceCallWell.Underlying.Leg2Call is CdtExtensionAppearanceModel
                            cdtExtensionAppearanceModel2:
                        result = cdtExtensionAppearanceModel2.State;
                        break;

                    case CloudDialToneCloudHubTransferConferenceLeg1CallWell
                        cloudDialToneCloudHubTransferConferenceLeg1CallWell
                        when
                        cloudDialToneCloudHubTransferConferenceLeg1CallWell.Underlying.Leg1Call is CdtExtensionAppearanceModel
                            cdtExtensionAppearanceModel1:
                        result = cdtExtensionAppearanceModel1.State;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// The checks run in priority order and the first match wins. The order is: noise reduction
        /// off gives Standby; muted gives Microphone; intercom request gives DisconnectLine; no
        /// state gives CallWellConfigured or Ready; a ready intercom gives DisconnectLine; busy,
        /// ring, all-busy or resume gives DisconnectLine; a Leg1 transfer well gives
        /// MessageWaiting; anything else gives Ready.
        /// </summary>
        private static CloudHubLed GenerateFromState(IConnectionState connectionState, DeviceUsableMode mode,
            ICloudHubCallWell callWell, bool isResume, ICloudHubStorage storage)
        {
            var result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Ready];

            var noiseReductionEnabled = mode == DeviceUsableMode.NoiseReductionEnabled;
            // Any mode other than NoiseReductionEnabled shows Standby, whatever the call state.
            if (!noiseReductionEnabled)
            {
                result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Standby];
                return result;
            }

            // Mute is checked before the connection state, so a muted well with a ringing call
            // still shows the Microphone LED.
            if (callWell is ICloudHubMuteable cloudHubMuteable && cloudHubMuteable.IsMuted)
            {
                result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.Microphone];
                return result;
            }

            if (callWell is IntercomRequestCloudHubCallWell)
            {
                result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.DisconnectLine];
                return result;
            }

            if (connectionState == null)
            {
                // A well with no call is marked configured when its target is preselected or owns
                // the dial pad. Otherwise it keeps Ready.
                if (callWell != null && (storage.PreSelectedDevice == callWell.DeviceTarget ||
                                         storage.DialPadDevice == callWell.DeviceTarget))
                    result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.CallWellConfigured];

                return result;
            }

            if (callWell is IntercomCloudHubCallWell intercomCloudHubCallWell && intercomCloudHubCallWell.IsReady)
            {
                result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.DisconnectLine];
                return result;
            }

            if (connectionState.IsConnectionStateIBusy || connectionState.IsConnectionStateRing ||
                connectionState.IsConnectionStateAllBusy || isResume)
            {
                result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.DisconnectLine];
                return result;
            }

            switch (callWell)
            {
                case PbxCloudHubTransferConferenceLeg1CallWell _:
                    result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.MessageWaiting];
                    return result;

                case CloudDialToneCloudHubTransferConferenceLeg1CallWell _:
                    result = CloudHubSettings.CloudHubLeds[ConnectionStateKey.MessageWaiting];
                    return result;
            }

            return result;
        }
    }
}
