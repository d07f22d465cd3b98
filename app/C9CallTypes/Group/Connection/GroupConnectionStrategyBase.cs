/*
 * Decides how a group broadcast request is carried out. Execute looks up any existing group
 * connection for the group's ref and resolves the audio device. It fails early when there is no
 * device, or when a new connection would need a device that is not usable. Otherwise it gathers
 * the selected online members and hands them to either the multi-press or the standard path,
 * chosen by a general user preference. Both paths run against the connection store, audio device
 * manager and preference cache set in the constructor.
 */
using C9CallTypes.Group.Contracts;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using DrameNix.Common.Components.Audio;
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Components.UserPreferences;

namespace C9CallTypes.Group.Connection
{
    public partial class GroupConnectionStrategy : ConnectionStrategyBase<GroupConnectionRequest, GroupConnectionResult>
    {
        private const string BoxOnDifferentDeviceNotification = "Cannot broadcast because the assigned Box-On button is on a different device. Please start Group Broadcast on the same device as the Box-On button.";

        IConnectionStore _connectionStore;
        IAudioDeviceManager _audioDeviceManager;
        private IUserPreferenceCacheService _userPreferenceCacheService;
        public GroupConnectionStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager, IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override GroupConnectionResult Execute(GroupConnectionRequest request)
        {
            // A stored match that is not a GroupConnection becomes null after the cast, so it is
            // treated like no connection and the usability check below applies.
            var checkedConnection = _connectionStore.Match(request.Source.C9RefNum);
            var connection = checkedConnection as GroupConnection;

            var result = new GroupConnectionResult();
			// Save the actual device here before we mess around with it
            var device = request.TargetDevice ?? _audioDeviceManager.GetTargetDevice(CallType.Intercom);

			// An existing group connection skips the usability check, so only a None device stops
			// it; without a connection both conditions are checked.
			if (device == AudioDeviceTarget.None || (connection == null && !_audioDeviceManager.IsDeviceUsable(device)))
			{
				_audioDeviceManager.UpdateNotificationsDeviceFailed(device, true);
				result.Outcome = ConnectionResultOutcome.Failure;
				return result;
			}

            // Filter members to include only selected items that are online
            var childRefs = request.Source.Members
            .Where(m =>
            {
                // Members that are unselected, or whose item does not implement IStateAware, are
                // dropped along with offline ones, so childRefs may be empty.
                if (m.IsSelected && m.Item is IStateAware stateAware)
                {
                    return  !stateAware.IsOffline;
                }
                return false;
            })
            .Select(i => i.Item)
            .ToList();

            bool issuedByIntercom = _userPreferenceCacheService.Pbx.AutoHold;

            // The result created above is replaced here; it is returned only on the early failure.
            result = _userPreferenceCacheService.General.IsMultiPressEnabled
                ? ExecuteMultiPress(request.InvokeMode, request.Source, childRefs, device, issuedByIntercom)
                : ExecuteStandard(request.InvokeMode, request.Source, childRefs, device, issuedByIntercom);

            return result;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.Search;

        /// <summary>
        /// Yields the other devices in order Handset, Speaker, right handset; e.g. Speaker gives
        /// Handset then the right handset.
        /// </summary>
        protected IEnumerable<AudioDeviceTarget> GetDevicesExcept(AudioDeviceTarget device)
        {
            // A device other than these three, such as None, yields all three.
            if (device != AudioDeviceTarget.Handset) yield return AudioDeviceTarget.Handset;
            if (device != AudioDeviceTarget.Speaker) yield return AudioDeviceTarget.Speaker;
            if (device != AudioDeviceTarget.RightHandset) yield return AudioDeviceTarget.RightHandset;
        }
    }
}
