/*
 * Handles a group dial-pad press. Execute looks up any existing group connection, resolves the
 * target device and filters the group's members. It then hands off to ExecuteMultiPress or
 * ExecuteStandard, depending on the multi-press preference, and passes the auto-hold preference
 * along.
 */
using DrameNix.Common.DialPadState.InvokeAction;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Framework.Logging;
using System.Collections.Generic;
using System.Linq;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public partial class GroupConnectionStrategy : ConnectionStrategyBase<GroupConnectionRequest, GroupConnectionResult>
    {
        private const string BoxOnDifferentDeviceNotification = 
            "Cannot broadcast because the assigned Box-On button is on a different device. " +
            "Please start Group Broadcast on the same device as the Box-On button.";
        private IConnectionStore _connectionStore;
        private IAudioDeviceManager _audioDeviceManager;
        private IUserPreferenceCacheService _userPreferenceCacheService;

        public GroupConnectionStrategy(
            IConnectionStore connectionStore,
            IAudioDeviceManager audioDeviceManager,
            IUserPreferenceCacheService userPreferenceCacheService
        ): base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override GroupConnectionResult Execute(GroupConnectionRequest request)
        {
            // The match is cast with as, so a connection of another type under the same reference
            // number counts as no existing connection.
            var existingConnection = _connectionStore.Match(request.Source.C9RefNum) as GroupConnection;

            var result = new GroupConnectionResult();

            // An explicit target device on the request wins; otherwise the default for
            // CallType.User is used.
            var targetDevice = request.TargetDevice ?? _audioDeviceManager.GetTargetDevice(CallType.User);
            // Drops the request with a device-failed notification when the device is None, or when
            // no group connection exists and the device is unusable. An existing connection skips
            // the usability check.
            if (targetDevice == AudioDeviceTarget.None ||
                (existingConnection == null && !_audioDeviceManager.IsDeviceUsable(targetDevice)))
            {
                _audioDeviceManager.UpdateNotificationsDeviceFailed(targetDevice, true);
                result.Outcome = ConnectionResultOutcome.Drop;
                return result;
            }

            // Keeps members that are selected, implement IStateAware and are not offline. Example:
            // three selected members, one offline and one not IStateAware, leave one item.
            var members = request.Source.Members
                .Where(m =>
                {
                    if (m.IsSelected)
                        if (m.Item is IStateAware stateAware)
                            return !stateAware.IsOffline;
                    return false;
                })
                .Select(i => i.Item).ToList();

            var multiple = _userPreferenceCacheService.General.IsMultiPressEnabled;
            var dialToneAutoHold = _userPreferenceCacheService.Pbx.AutoHold;
            
            result = multiple 
                ? ExecuteMultiPress(request.InvokeMode, request.Source, members, targetDevice, 
                dialToneAutoHold) 
                : ExecuteStandard(request.InvokeMode, request.Source, members, targetDevice, 
                    dialToneAutoHold);

            return result;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.GroupConnectionStrategy;

        /// <summary>
        /// Yields the soft lines other than device, in the order 1, 2, 3. A device that is not a
        /// soft line yields all three.
        /// </summary>
        protected IEnumerable<AudioDeviceTarget> GetDevicesExcept(AudioDeviceTarget device)
        {
            if (device != AudioDeviceTarget.SoftLine1) yield return AudioDeviceTarget.SoftLine1;
            if (device != AudioDeviceTarget.SoftLine2) yield return AudioDeviceTarget.SoftLine2;
            if (device != AudioDeviceTarget.SoftLine3) yield return AudioDeviceTarget.SoftLine3;
        }
    }
}
