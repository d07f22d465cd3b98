/*
 * An abstract base for activity-record generators. Derived classes implement the three abstract
 * hooks: building a record from a change in device, socket and connection state, handling a
 * wave-file rollover, and handling a global release. The base keeps the four injected services and
 * builds the key=value call-record note that those records carry.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Crypto;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Contracts.ActivityRecord;
using C9StateMachine;

namespace DrameNix.Common.Components.ActivityRecord
{
    public abstract class ActivityRecordGeneratorBase<T, M, S> : IActivityRecordGenerator<T, M, S> where T : IConnectionState where M: IActivityRecordable
    {
        public abstract void GenerateActivityRecord(AudioDeviceTarget currentDevice, AudioDeviceTarget previousDevice, SocketObject currentSocketObject, SocketObject previousSocketObject, T previousState, string recordingFileName, S stateChange, M activityRecordable);

        public abstract void WaveFileRollOver(M activityRecordable, T state, AudioDeviceTarget audioDeviceTarget, string recordingFile, SocketObject socketObject, bool isMultiChannelRecording);

        public abstract void GlobalReleased(M activityRecordable);
        

        protected IUserPreferenceCacheService UserPreferenceCacheService { get; }

        protected IAssemblyService AssemblyService { get; }

        protected IUserInfoCacheService UserInfoCacheService { get; }

        protected IRefreshLoginService RefreshLoginService { get; }

        /// <summary>
        /// The services are stored without null checks, so a null argument only fails when a member
        /// first uses it.
        /// </summary>
        protected ActivityRecordGeneratorBase(IUserPreferenceCacheService userPreferenceCacheService, IAssemblyService assemblyService, IUserInfoCacheService userInfoCacheService, IRefreshLoginService refreshLoginService)
        {
            UserPreferenceCacheService = userPreferenceCacheService;
            AssemblyService = assemblyService;
            UserInfoCacheService = userInfoCacheService;
            RefreshLoginService = refreshLoginService;
        }

        /// <summary>
        /// Builds the comma-separated key=value call-record string. InitiallyOff and InitiallyOn give
        /// rOpt=1 and all other options give 0, which matches ActivityRecord's "rOpt" check. The
        /// utcOffset comes from the local zone at the moment of the call, for example "01:00:00".
        /// </summary>
        protected virtual string GenerateCallRecordString(string vcType, int vcId, int vcInstId, RecordingOption buttonRecordingOption, string callRecordId)
        {
            var buttonRecordingOptionInt = buttonRecordingOption == RecordingOption.InitiallyOff || buttonRecordingOption == RecordingOption.InitiallyOn
                ? "1"
                : "0";

            // Example: callRecordId "abc", vcId 12, vcInstId 3 and InitiallyOn give
            // "ucID=abc,usID=<session>,vcID=12,vcInst=3,rOpt=1,ver=<version>,utcOffset=01:00:00".
            // Values are not escaped, so a comma or '=' inside one would split the pair.
            // UserInfoCacheService.Value must be non-null.
            return $"ucID={callRecordId}" +
                   $",usID={UserInfoCacheService.Value.SessionId}" +
                   $",vcID={vcId}" +
                   $",vcInst={vcInstId}" +
                   $",rOpt={buttonRecordingOptionInt}" +
                   $",ver={AssemblyService.GetArVersion()}" +
                   $",utcOffset={System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now)}";
        }
    }
}
