/*
 * Gives the console display defaults for context text, icons, blinking and button columns, and
 * turns group, PBX and CDT call models into connection-state flag sets. The component classes only
 * hold values; their constructors fill in non-null strings and lists and white text, so a caller
 * can read them without setting every member first. The extension methods each build a new
 * CallConnectionState from one call source, and the flag class hands the result on as a
 * C9StateMachine.IConnectionState. The PBX mapper also reports through an out parameter whether a
 * busy call came from a resume.
 */
using System.Collections.Generic;
using C9CloudHub.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common;
using C9CloudHub.Elements;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Packets;
using C9CallTypes.Intercom.Contracts;
using Prism.Commands;
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.Components.Audio;
using C9CloudHub.Contracts.Device;
using IntelHexFormatReader.Model;
using System.Reactive.Linq;
using C9CallTypes.Group.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Elements
{
    public class ContextComponent
    {
        /// <summary>
        /// Only the text colour gets a default; the three text slots stay null until set.
        /// </summary>
        public ContextComponent()
        {
            TextColor = Color.WHITE;
        }

        public string LeftText { get; set; }
        public string MiddleText { get; set; }
        public string RightText { get; set; }
        public C9CloudHub.Contracts.CloudHubSettings.Color TextColor { get; set; }
    }

    public class IconComponent
    {
        public IconComponent()
        {
            // An empty string rather than null, so an icon with no caption can be read and
            // measured without a null check.
            Text = string.Empty;
        }
        public C9CloudHub.Contracts.CloudHubSettings.Icon Icon { get; set; }
        public string Text { get; set; }
    }

    public class BlinkComponent
    {
        public BlinkComponent()
        {
            // Default blink of 9 Hz at 9% duty.
            HzRate = 9;
            CyclePercent = 9;
        }

        public int HzRate { get; set; }
        public int CyclePercent { get; set; }
        public C9CloudHub.Contracts.CloudHubSettings.Color Color { get; set; }
    }

    public class RightButtonComponent
    {
        public RightButtonComponent()
        {
            // Starts as an empty list so callers can add icons straight away; Info is likewise
            // empty rather than null.
            Icons = new List<C9CloudHub.Contracts.CloudHubSettings.Icon>();
            Info = string.Empty;
        }

        public List<C9CloudHub.Contracts.CloudHubSettings.Icon> Icons { get; set; }
        public string Info { get; set; }
    }

    /// <summary>
    /// Inherits the icon list and info text, and adds opacity and text colour, which only the left
    /// button carries.
    /// </summary>
    public class LeftButtonComponent : RightButtonComponent
    {
        public LeftButtonComponent()
        {
            // 255 is full opacity on a byte scale.
            Opacity = 255; //full
            TextColor = Color.WHITE;
        }

        public int Opacity { get; set; }
        public C9CloudHub.Contracts.CloudHubSettings.Color TextColor { get; set; }
    }

    public static class ConnectionStateExtensions
    {
        /// <summary>
        /// A group maps to one flag only, taken from push-to-talk; with push-to-talk off every flag
        /// is false, and neither idle nor offline is set.
        /// </summary>
        public static C9StateMachine.IConnectionState ToGroupConnectionState(this IGroupDialPadItem group)
        {
            return new CallConnectionState
            {
                IsConnectionStateIBusy = group.PushToTalk,
            };
        }
        /// <summary>
        /// Maps a PBX call to connection flags; isResume is true only for a busy call started by a
        /// PBX resume.
        /// </summary>
        public static C9StateMachine.IConnectionState ToPbxConnectionState(this C9CallTypes.Pbx.Contracts.Services.CallManager.ICallModel callModel, out bool isResume, bool isRegistered)
        {
            // The out value must be assigned on every path, including the early return for a
            // missing call model, so it starts false here.
            isResume = false;
            var state = new CallConnectionState();

            // No call model means idle when registered and offline otherwise.
            if (callModel == null)
            {
                if (isRegistered)
                    state.IsConnectionStateIdle = true;
                else
                    state.IsConnectionStateOffline = true;
                return state;
            }

            switch (callModel.CallState)
            {
                case C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallUiStates.Busy:
                    // The resume check runs only in the plain Busy case; for example, a BusyOut
                    // call started by a resume still leaves isResume false.
                    if (callModel.CallStartAction == C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallStartAction.Resume)
                        isResume = true;

                    state.IsConnectionStateAllBusy = true;
                    break;
                case C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallUiStates.BusyOut:
                case C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallUiStates.BusyPrivate:
                case C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallUiStates.BusyOutPrivate:
                    // The outgoing and private busy variants all collapse into the single IBusy
                    // flag, so the display cannot tell them apart.
                    state.IsConnectionStateIBusy = true;
                    break;
                case C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallUiStates.HoldActive:
                    state.IsConnectionStateIHold = true;
                    break;
                case C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallUiStates.HoldUnHeld:
                    // HoldUnHeld maps to UHold, which differs from the CDT mapping below; that one
                    // never sets UHold.
                    state.IsConnectionStateUHold= true;
                    break;
                case C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallUiStates.BusyUnHeld:
                    state.IsConnectionStateUBusy = true;
                    break;
                // Idle and ringing states set no flag, so a ringing PBX call shows no ring state.
                case C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallUiStates.Idle:
                case C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallUiStates.RingingIncoming:
                case C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallUiStates.RingingOutTrying:
                case C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.CallUiStates.RingingOutProgressing:
                default:
                    break;
            }

            return state;
        }

        /// <summary>
        /// Maps a CDT appearance to connection flags; ring takes priority over hold, hold over "U
        /// busy", and that over "all busy".
        /// </summary>
        public static C9StateMachine.IConnectionState ToCdtConnectionState(this C9CallTypes.CloudDialTone.Contracts.ICdtExtensionAppearanceModel model, C9CallTypes.CloudDialTone.Contracts.Services.ICdtManager cdtManager, C9CloudHub.Contracts.Services.ICloudHubStorage storage)
        {
            // Flags can combine: with no selected well, a registered manager and an IHold model,
            // both Idle and IHold come out true.
            var state = new CallConnectionState();

            // Idle or offline is set only when no call well is selected, and stays set
            // alongside any state flag set below.
            if (storage.SelectedCallWell == MineTra.Contracts.AudioDeviceTarget.None)
            {
                if (cdtManager.IsRegistered)
                    state.IsConnectionStateIdle = true;
                else
                    state.IsConnectionStateOffline = true;
            }

            // Any of the four ring variants shows as a single ring state.
            if (model.State.IsPreRing
                || model.State.IsIRing
                || model.State.IsGRing
                || model.State.IsURing)
            {
                state.IsConnectionStateRing = true;
            }
            else if (model.State.IsAllHeld
                     || model.State.IsAllHold
                     || model.State.IsIHold)
            {
                state.IsConnectionStateIHold = true;
            }
            else if (model.State.IsUBusy)
            {
                state.IsConnectionStateUBusy = true;
            }
            else if (model.State.IsAllBusy)
            {
                state.IsConnectionStateAllBusy = true;
            }

            // A model with no ring, hold or busy flag on a selected well returns an all-false
            // state.
            return state;
        }
    }

    /// <summary>
    /// Plain set of flags; several may be true at once, and all false means no state.
    /// </summary>
    public class CallConnectionState : C9StateMachine.IConnectionState
    {
        public bool IsConnectionStateOffline { get; set; }
        public bool IsConnectionStateIdle { get; set; }
        public bool IsConnectionStateIBusy { get; set; }
        public bool IsConnectionStateUBusy { get; set; }
        public bool IsConnectionStateAllBusy { get; set; }
        /// <summary>
        /// None of the mappers above sets Rung.
        /// </summary>
        public bool IsConnectionStateRung { get; set; }
        public bool IsConnectionStateRing { get; set; }
        public bool IsConnectionStateIHold { get; set; }
        public bool IsConnectionStateUHold { get; set; }
    }
}
