/*
 * Decides whether each kind of dial pad item can start a call right now by reading its current
 * state. The C# compiler picks the overload from the item's static type. The overloads for button
 * view models and for Cloud Dial Tone items switch on the runtime type, and they return false for
 * any type they do not list.
 */
using DrameNix.Common.Components.Performance.PowerSettings.Windows;
using QuabeVia.Components;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.Resources;
using System.Linq;
using DrameNix.Common.Components;
using QuabeVia.Components.Settings.Application;
using C9CallTypes.Intercom;
using C9CallTypes.RingDown;
using C9CallTypes.Pbx;
using QuabeVia.Components.ExtensionAppearances;
using C9CallTypes.Intercom.Models;
using C9CallTypes.ShoutDown;
using C9CallTypes.AudioBroadcast;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone;

namespace QuabeVia.Search
{
    public static class ButtonExtensions
    {
        /// <summary>
        /// Only shout-down, ring-down and intercom buttons can ever report true. Every other button
        /// view model falls to the default branch.
        /// </summary>
        public static bool CanMakeCall(this ButtonViewModel vm)
        {
            switch (vm)
            {
                case ShoutDownViewModel shout:
                    // A shout-down line must already be active and not listen-only, so the user
                    // can speak on it.
                    return shout.State.IsActive && !shout.IsListenOnly;
                case RingDownViewModel ring:
                    return ring.State.IsIdle;
                case IntercomViewModel intercom:
                    // An intercom needs all three to hold: online, click handling not disabled,
                    // and not busy.
                    return !intercom.IsOffline && !intercom.ClickHandlerMode.IsDisabled && !intercom.IsBusy;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A multicast client can start only when it is fully idle: not subscribed, not subscribing
        /// and not reconnecting.
        /// </summary>
        public static bool CanMakeCall(this MulticastClient mc)
        {
            return !mc.Subscribed && !mc.Subscribing && !mc.Reconnecting;
        }

        public static bool CanMakeCall(this PbxDialPadViewModelBase pbx)
        {
            // The PBX must be registered and no call may be in progress, which a null CallModel
            // shows.
            return pbx.PbxManager.IsRegistered && pbx.CallModel == null;
        }

        /// <summary>
        /// There is no state check, so this kind of speed dial always reports that it can call.
        /// </summary>
        public static bool CanMakeCall(this SipDynamicIntercomSpeedDialModel model)
        {
            return true;
        }

        public static bool CanMakeCall(this ICdtDialPadItem cdtButton)
        {
            switch (cdtButton)
            {
                case CdtExtensionAppearanceModel line:
                    // An unregistered manager gives false at once. When registered, the line must
                    // be idle.
                    return line.CdtManager.IsRegistered ? line.State.IsIdle : false;
                case CdtSpeedDialModel cdtSd:
                    // A registered speed dial can call only while it has no line appearance model
                    // attached.
                    return cdtSd.CdtManager.IsRegistered ? cdtSd.LineAppearanceModel == null : false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A member counts as available only if its item implements IStateAware and is online.
        /// Members of any other type never count.
        /// </summary>
        public static bool CanMakeCall(this C9CallTypes.Group.GroupModel group)
        {
            bool oneIsAvailable = group.Members.Any(m =>
            {
                return m.Item is DrameNix.Common.DialPadState.IStateAware state
                    && !state.IsOffline;
            });

            // The availability check has an effect only when multi-press is enabled. Otherwise the
            // method returns true even if every member is offline.
            if (group.UserPreferenceCacheService.General.IsMultiPressEnabled)
            {
                return oneIsAvailable;
            }

            return true;
        }
    }
}
