/*
 * Turns a live dial-pad item into a snapshot of its button state by switching on the item's
 * runtime type. Each supported model is copied into a matching cache type, mostly the generic
 * TraderButtonStateCache closed over that call type's state enum. Three cases return null: a
 * box-on model with no underlying appearance, a SIP dynamic intercom, and TV audio. Callers must
 * therefore handle a null result. Any other type throws ArgumentOutOfRangeException. The cases are
 * tested in order, so an item that matches an earlier pattern is handled there even if it would
 * also match a later one.
 */
using System;
using C9ButtonBoard.Contracts.Elements.Buttons.Cache;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Elements.Buttons.Cache;
using C9CallTypes.CloudDialTone;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.Hoot;
using C9CallTypes.Intercom;
using C9CallTypes.RingDown;
using C9CallTypes.ShoutDown;
using C9CallTypes.TvAudio;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using C9StateMachine;

namespace C9ButtonBoard.Services {
    public class ButtonBoardCacheGenerator : IButtonBoardCacheGenerator {
        public ITraderButtonStateCache GenerateStateCache(IDialPadItem item) {
            switch (item) {
                // The same State value is passed as both the current and the previous state, so
                // this cache records no separate prior state. The box-on flag is true only when
                // SelfBoxOnState equals BoxOn.
                case ICdtExtensionAppearanceModel cdtModel: return new CloudDialToneTraderButtonStateCache(cdtModel.State,
                    cdtModel.State, cdtModel.ButtonLabel, cdtModel.GetVolume(), cdtModel.AudioDeviceType,
                    cdtModel.ShowPrivacyLock, cdtModel.ExtensionViewModel.Priority, cdtModel, cdtModel.IsHoldRecall,
                    cdtModel.InstanceId, cdtModel.ButtonContentString,
                    cdtModel.SelfBoxOnState == CdtBoxState.BoxOn,
                    cdtModel.JoinedUnsupervisedViaOther);
                
                case CdtSpeedDialModel speedDialModel:
                    // A speed dial without a line appearance has no live call to copy. Both states
                    // are Idle, volume is -1, the audio device is None, the instance is 0, and the
                    // boolean just before alwaysBoxOn is false. The linked case below passes true
                    // in that position.
                    if (speedDialModel.LineAppearanceModel == null)
                        return new CloudDialToneSpeedDialTraderButtonStateCache(CdtState.Idle, CdtState.Idle,
                            speedDialModel.ButtonLabel, -1, AudioDeviceTarget.None, false, false, speedDialModel,
                            false, 0, speedDialModel.ButtonContentString,
                            speedDialModel.IsRequesting, false, alwaysBoxOn: speedDialModel.Contact.AlwaysBoxOn);
                    var lineAppearanceModel = speedDialModel.LineAppearanceModel;
                    // With a line appearance, the state, previous state, audio device, privacy
                    // lock, priority, hold recall, instance and content string come from the
                    // appearance. The label and requesting flag come from the speed dial itself.
                    // Volume stays -1 in both speed-dial branches.
                    return new CloudDialToneSpeedDialTraderButtonStateCache(lineAppearanceModel.State,
                        lineAppearanceModel.PreviousState, speedDialModel.ButtonLabel, -1,
                        lineAppearanceModel.AudioDeviceType,
                        lineAppearanceModel.ShowPrivacyLock, lineAppearanceModel.ExtensionViewModel.Priority, speedDialModel,
                        lineAppearanceModel.IsHoldRecall, lineAppearanceModel.InstanceId,
                        lineAppearanceModel.ButtonContentString, speedDialModel.IsRequesting,
                        true, alwaysBoxOn: speedDialModel.Contact.AlwaysBoxOn);
                
                case CdtBoxOnExtensionAppearanceModel boxOnModel:
                    // Every state value is read from Underlying, so without it there is nothing to
                    // copy and null is returned.
                    return boxOnModel.Underlying != null
                        ? new CloudDialToneBoxOnButtonStateCache(boxOnModel.Underlying.State,
                            boxOnModel.Underlying.PreviousState, boxOnModel.ButtonLabel, boxOnModel.GetVolume(),
                            boxOnModel.Underlying.AudioDeviceType, boxOnModel.Underlying.ShowPrivacyLock,
                            boxOnModel.Underlying.ExtensionViewModel.Priority, boxOnModel)
                        : null;
                
                // Hoot, intercom and shoutdown caches always pass false for the privacy-lock
                // argument. Ringdown is the only generic case that copies its model's
                // ShowPrivacyLock.
                case NonMultiCastHootViewModel hootModel: return new TraderButtonStateCache<HootState>(hootModel.State,
                    hootModel.State, hootModel.ButtonLabel, hootModel.GetVolume(), hootModel.AudioDeviceType,
                    false, hootModel.Priority, hootModel);
                
                case IntercomViewModel intercomModel: return new TraderButtonStateCache<IntercomState>(intercomModel.State,
                    intercomModel.State, intercomModel.ButtonLabel, intercomModel.GetVolume(), intercomModel.AudioDeviceType,
                    false, intercomModel.Priority, intercomModel);
                
                case SipDynamicIntercomViewModel sipDynamicIntercomModel: return null;
                //Not supported. This would be a cache only for UI, but this model is only used on memory.
                //Useful states are in the other intercom button
                
                case RingDownViewModel ringdownModel: return new TraderButtonStateCache<RingDownState>(ringdownModel.State,
                    ringdownModel.State, ringdownModel.ButtonLabel, ringdownModel.GetVolume(), ringdownModel.AudioDeviceType,
                    ringdownModel.ShowPrivacyLock, ringdownModel.Priority, ringdownModel);
                
                case ShoutDownViewModel shoutdownModel: return new TraderButtonStateCache<ShoutDownState>(shoutdownModel.State,
                    shoutdownModel.State, shoutdownModel.ButtonLabel, shoutdownModel.GetVolume(), shoutdownModel.AudioDeviceType,
                    false, shoutdownModel.Priority, shoutdownModel);
                
                case TvAudioViewModel _: return null; //TV Audio virtual/midi button does not require cache.
                //Its state changes are immediately reflected through midi notes
                
                default: throw new ArgumentOutOfRangeException(nameof(item),
                    "Unknown buttonboard button cache type");
            }
        }
    }
}
