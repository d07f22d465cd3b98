/*
 * Provides CanMakeCall extension methods that decide whether a button or model may start a call
 * now, each reading state from its own model type. The checks cover activity and listen-only mode,
 * idle state, offline or busy flags, subscription status, manager registration, or group members'
 * online state. The overload is chosen at compile time from the argument's static type.
 */
using DrameNix.Common.DialPadState;
using C9CallTypes.AudioBroadcast;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.Pbx;
using System.Linq;
using C9CallTypes.Intercom;
using C9CallTypes.RingDown;
using C9CallTypes.ShoutDown;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.Group;

namespace QuabeVia.Search
{
    public static class ButtonExtensions
    {
        public static bool CanMakeCall(this ButtonViewModel vm)
        {
            // Subclasses are tested in order. Shout-down needs an active, non-listen-only state,
            // ring-down needs idle, and intercom must be online, not dropping and not busy. Any
            // other ButtonViewModel returns false.
            if (vm is ShoutDownViewModel svm)
            {
                return svm.State.IsActive && !svm.IsListenOnly;
            }
            if (vm is RingDownViewModel rvm)
            {
                return rvm.State.IsIdle;
            }
            if (vm is IntercomViewModel ivm)
            {
                return !ivm.IsOffline && !ivm.Dropping && !ivm.IsBusy;
            }

            return false;
        }

        public static bool CanMakeCall(this MulticastClient mc)
        {
            // A multicast client may call only when it is not subscribed, not subscribing and not
            // reconnecting.
            return !mc.Subscribed && !mc.Subscribing && !mc.Reconnecting;
        }

        public static bool CanMakeCall(this C9CallTypes.Pbx.PbxDialPadViewModelBase pbx)
        {
            // A PBX dial pad needs its manager registered and no call model already attached.
            return pbx.PbxManager.IsRegistered && pbx.CallModel == null;
        }

        public static bool CanMakeCall(this SipDynamicIntercomSpeedDialModel model)
        {
            return true;
        }

        public static bool CanMakeCall(this ICdtDialPadItem cdtButton)
        {
            // Both CDT kinds need the CDT manager registered. An appearance model must then be
            // idle, and a speed dial must have no line appearance. Other CDT items return false.
            if (cdtButton is CdtExtensionAppearanceModel appearanceViewModel)
            {
                if (appearanceViewModel.CdtManager.IsRegistered)
                {
                    return appearanceViewModel.State.IsIdle;
                }

                return false;
            }
            else if (cdtButton is CdtSpeedDialModel speedDialViewModel)
            {
                if (speedDialViewModel.CdtManager.IsRegistered)
                {
                    return speedDialViewModel.LineAppearanceModel == null;
                }

                return false;
            }

            return false;
        }

        public static bool CanMakeCall(this GroupModel group)
        {
            // Only members whose item implements IStateAware and is online count, so a group of
            // non-IStateAware members yields false here.
            var canCall = group.Members.Any(m => m.Item is IStateAware isa && !isa.IsOffline);

            // The member check applies only when multi-press is enabled. Otherwise the group is
            // callable even with every member offline or no members at all.
            if (group.UserPreferenceCacheService.General.IsMultiPressEnabled)
                return canCall;

            return true;
        }
    }
}
