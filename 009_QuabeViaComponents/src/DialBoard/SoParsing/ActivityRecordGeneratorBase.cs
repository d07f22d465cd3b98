/*
 * Builds the call-record string that subclasses use for activity records, and declares the
 * abstract hooks they implement for call state changes, wave file roll-over and global release.
 * The base class gives no behaviour for those hooks. It only stores the services that subclasses
 * share. User info supplies the session id and the assembly service supplies the version.
 */
namespace QuabeVia.Components.DialBoard.SoParsing
{
    using System;
    using C9CallTypes.Hoot;
    using MineTra.Contracts;
    using MineTra.Contracts.Gateway.Models;
    using DrariRia.Dto;
    using DrameNix.Common.Components.ActivityRecord;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Contracts.ActivityRecord;
    using C9StateMachine;

    public abstract class
        ActivityRecordGeneratorBase<T, M, S> : DrameNix.Contracts.ActivityRecord.IActivityRecordGenerator<T, M, S>
        where T : IConnectionState
        where M : IActivityRecordable
    {
        /// <summary>
        /// Stores the four services in get-only properties so that subclasses can reach them; none
        /// of them is called here.
        /// </summary>
        protected ActivityRecordGeneratorBase(IUserPreferenceCacheService userPreferenceCacheService,
            IAssemblyService assemblyService, IUserInfoCacheService userInfoCacheService,
            IRefreshLoginService refreshLoginService)
        {
            UserPreferenceCacheService = userPreferenceCacheService;
            AssemblyService = assemblyService;
            UserInfoCacheService = userInfoCacheService;
            RefreshLoginService = refreshLoginService;
        }

        public abstract void GenerateActivityRecord(AudioDeviceTarget currentDevice, AudioDeviceTarget previousDevice,
            SocketObject currentSocketObject, SocketObject previousSocketObject, T previousState, string recordingFileName,
            S stateChange, M activityRecordable);

        public abstract void WaveFileRollOver(M activityRecordable, T state, AudioDeviceTarget audioDeviceTarget,
            string recordingFile, SocketObject socketObject, bool isMultiChannelRecording);

        public abstract void GlobalReleased(M activityRecordable);
        protected IUserPreferenceCacheService UserPreferenceCacheService { get; }
        protected IAssemblyService AssemblyService { get; }
        protected IUserInfoCacheService UserInfoCacheService { get; }
        protected IRefreshLoginService RefreshLoginService { get; }

        /// <summary>
        /// Joins three formatted parts into one comma-separated key=value string. With callRecordId
        /// "abc", session id 7, vcId 12, vcInstId 3 and RecordingOn, the result starts
        /// "ucID=abc,usID=7,vcID=12,vcInst=3,rOpt=1,ver=" followed by the assembly version and
        /// ",utcOffset=" plus the local offset printed as a TimeSpan, for example "01:00:00". The
        /// call needs UserInfoCacheService.Value to be set.
        /// </summary>
        protected virtual string GenerateCallRecordString(string vcType, int vcId, int vcInstId,
            RecordingOption buttonRecordingOption, string callRecordId)
        {
            // rOpt is "1" when the button records, on or initially on, and "0" otherwise.
            var recordingOption = buttonRecordingOption == RecordingOption.RecordingOn || buttonRecordingOption == RecordingOption.InitiallyOn
                ? "1"
                : "0";
            return string.Format("ucID={0},usID={1},vcID={2}", callRecordId, UserInfoCacheService.Value.SessionId, vcId)
                + string.Format(",vcInst={0},rOpt={1},ver={2}", vcInstId, recordingOption, AssemblyService.GetArVersion())
                + string.Format(",utcOffset={0}", TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now));
        }
    }
}
