/*
 * Keeps one user's preferences in memory, fills unset fields with defaults, and writes them back
 * to the user preference service only when they differ from what was last stored. LoadAsync or
 * InitData must run first, because they set _data, Version and a JSON snapshot of the filled-in
 * data, and the section properties and device lookups all read from _data. Every save method
 * serializes _data, compares it ordinally with the snapshot, and posts only when they differ. A
 * 200 response that carries records moves Version and the snapshot forward and raises
 * UserPreferenceSaved. LogSettings writes a summary of selected settings, then every public
 * property as JSON.
 */
#region Using Directives

using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Models;
using Newtonsoft.Json;

#endregion

namespace DrameNix.Common.Components.UserPreferences
{ // start namespace

public class UserPreferenceCacheService : IUserPreferenceCacheService
{ // start class UserPreferenceCacheService

    #region Data Members

    private readonly ILogService _logService;
    private readonly IUserPreferenceService _userPreferenceService;
    /// <summary>
    /// Live preference tree, null until LoadAsync succeeds or InitData runs; every section property
    /// reads and writes through it.
    /// </summary>
    private UserPrefInfo _data;
    /// <summary>
    /// JSON of _data as last loaded or as last accepted by the service; the save methods compare
    /// against it to decide whether a post is needed.
    /// </summary>
    private string _dataJsonCurrentlyInDb;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly IApplicationParameters _applicationParameters;

    #endregion

    #region Constructor

    public UserPreferenceCacheService(ILogService logService, IUserPreferenceService userPreferenceService, IUserInfoCacheService userInfoCacheService, IApplicationParameters applicationParameters)
    { // start ctor
        _logService = logService;
        _userPreferenceService = userPreferenceService;
        _userInfoCacheService = userInfoCacheService;
        _applicationParameters = applicationParameters;
    } // end ctor

    #endregion

    #region Events

    public event Action UserPreferenceLoaded;
    public event Action<SaveTarget> UserPreferenceSaved;
    public event Action<String> Error;

    #endregion

    #region Properties

    /// <summary>
    /// Version of the stored record. It is sent with every post and replaced by the version the
    /// service returns, and it is 0 when no record was loaded.
    /// </summary>
    public int Version { get; set; }

    #endregion

    #region IUserPreferenceCacheService implemantation

    /// <summary>
    /// Fetches the user's stored preferences. On status 200 it rebuilds the cache from the first
    /// returned record; on any other status it only logs and leaves the cache as it was. The raw
    /// response is returned in both cases.
    /// </summary>
    public async Task<StatusResponse<UserPref>> LoadAsync(string userName, CancellationTokenSource cancellationTokenSource)
    { // start method LoadAsync
        StatusResponse<UserPref> result = await _userPreferenceService.GetAsync(userName, cancellationTokenSource);

        if (result.Status == 200)
        { // start res okay
            _logService.Info("User preference download task for user " + userName + " completed.");

            var userPref = result.Data.FirstOrDefault();
            // With no record, Version starts at 0 and Initialize builds an all-default tree.
            Version = userPref?.Version ?? 0;
            _data = Initialize(userPref);
            // The snapshot is taken after defaults are filled, so defaults alone never count as a
            // change; they are only posted together with a later edit.
            _dataJsonCurrentlyInDb = JsonConvert.SerializeObject(_data);
        } // end res okay
        else
        { // start res not okay
            _logService.Error("User preference download task for user " + userName + " errored with exceptions " + result.StatusMsg);
        } // end res not okay

        return result;
    } // end method LoadAsync

    /// <summary>
    /// Does the same setup as a successful LoadAsync, but from a record the caller already has. A
    /// null record yields an all-default tree with Version 0.
    /// </summary>
    public void InitData(UserPref data)
    {
        Version = data?.Version ?? 0;
        _data = Initialize(data);
        _dataJsonCurrentlyInDb = JsonConvert.SerializeObject(_data);
    }

    /// <summary>
    /// Getters return null before loading. Setters write into _data, so LoadAsync or InitData must
    /// have run first.
    /// </summary>
    public General General { get => _data?.General; set => _data.General = value; }
    public Audio Audio { get => _data?.Audio; set => _data.Audio = value; }
    public Network Network { get => _data?.Network; set => _data.Network = value; }
    public Codec Codec { get => _data?.Codec; set => _data.Codec = value; }
    public Misc Misc { get => _data?.Misc; set => _data.Misc = value; }
    public AudioSpkr AudioSpkr { get => _data?.AudioSpkr; set => _data.AudioSpkr = value; }
    /// <summary>
    /// Plain auto-property, not part of _data, so it is neither serialized for the change check nor
    /// sent by Save.
    /// </summary>
    public BroadcastGroups Gbtn { get; set; }
    public Pbx Pbx { get => _data?.Pbx; set => _data.Pbx = value; }
    public Broadcast Broadcast { get => _data?.Broadcast; set => _data.Broadcast = value; }
    public CallAnalytics CallAnalytics { get => _data?.CallAnalytics; set => _data.CallAnalytics = value; }
    /// <summary>
    /// True once LoadAsync has succeeded or InitData has run.
    /// </summary>
    public bool IsLoaded => _data != null;


    /// <summary>
    /// Posts the whole tree when its JSON differs from the snapshot. When nothing differs it
    /// returns true without calling the service.
    /// </summary>
    public async Task<bool> SaveAsync(CancellationTokenSource cancellationTokenSource, SaveTarget saveTarget = SaveTarget.None)
    {
        var newUserPrefs = JsonConvert.SerializeObject(_data);

        if (string.CompareOrdinal(_dataJsonCurrentlyInDb, newUserPrefs) != 0)
        { // start data changed
            var response = await _userPreferenceService.PostAsync(_data, Version, cancellationTokenSource);

            // Version and the snapshot move only when the 200 response carries a record. A 200
            // without records still returns true but leaves the snapshot, so the next save posts
            // again.
            if (response.Status == 200 && (response.Data?.Any() ?? false))
            { // start response okay
                Version = response.Data.First().Version;
                _dataJsonCurrentlyInDb = newUserPrefs;

                UserPreferenceSaved?.Invoke(saveTarget);
            } // end response okay

            return response.Status == 200;
        } // end data changed

        return true;
    }

    /// <summary>
    /// Sends only the caller's json for the given path, yet decides whether to send by comparing
    /// the whole tree with the snapshot. If nothing in _data changed, the json is not sent and true
    /// is returned.
    /// </summary>
    public async Task<bool> PartialSaveAsync(string json, string path, CancellationTokenSource cancellationTokenSource, SaveTarget saveTarget = SaveTarget.None)
    {
        var newUserPrefs = JsonConvert.SerializeObject(_data);

        if (string.CompareOrdinal(_dataJsonCurrentlyInDb, newUserPrefs) != 0)
        { // start data changed
            var response = await _userPreferenceService.PartialPostAsync(json, path, Version, cancellationTokenSource);

            // Unlike the other save methods, this one does not treat a response whose records are
            // all null as carrying a version.
            if (response.Status == 200 && (response.Data?.Any(d => d != null) ?? false))
            { // start response okay
                Version = response.Data.First().Version;
                // After success, the full current tree counts as stored, including edits outside
                // path.
                _dataJsonCurrentlyInDb = newUserPrefs;

                UserPreferenceSaved?.Invoke(saveTarget);
            } // end response okay

            return response.Status == 200;
        } // end data changed

        return true;
    }

    /// <summary>
    /// Blocking counterpart of PartialSaveAsync, with the same change check and result rules.
    /// </summary>
    public bool PartialSave(string json, string path, SaveTarget saveTarget = SaveTarget.None)
    {
        var newUserPrefs = JsonConvert.SerializeObject(_data);

        if (string.CompareOrdinal(_dataJsonCurrentlyInDb, newUserPrefs) != 0)
        { // start data changed
            var response = _userPreferenceService.PartialPost(json, path, Version);

            if (response.Status == 200 && (response.Data?.Any() ?? false))
            { // start response okay
                Version = response.Data.First().Version;
                _dataJsonCurrentlyInDb = newUserPrefs;

                UserPreferenceSaved?.Invoke(saveTarget);
            } // end response okay

            return response.Status == 200;
        } // end data changed

        return true;
    }

    /// <summary>
    /// Blocking counterpart of SaveAsync, with the same change check, post of the whole tree and
    /// result rules.
    /// </summary>
    public bool Save(SaveTarget saveTarget = SaveTarget.None)
    {
        var newUserPrefs = JsonConvert.SerializeObject(_data);

        if (string.CompareOrdinal(_dataJsonCurrentlyInDb, newUserPrefs) != 0)
        { // start data changed
            var response = _userPreferenceService.Post(_data, Version);

            if (response.Status == 200 && (response.Data?.Any() ?? false))
            { // start response okay
                Version = response.Data.First().Version;
                _dataJsonCurrentlyInDb = newUserPrefs;

                UserPreferenceSaved?.Invoke(saveTarget);
            } // end response okay

            return response.Status == 200;
        } // end data changed

        return true;
    }

    /// <summary>
    /// Speaker reads the speaker section, and both handset targets read the Audio section, with the
    /// right-audio target reading its R fields. Any other target throws
    /// ArgumentOutOfRangeException. Loaded data is needed because the sections are read without
    /// null checks.
    /// </summary>
    public string GetInputDeviceGuid(AudioDeviceTarget audioDeviceTarget)
    {
        switch (audioDeviceTarget)
        {
            case AudioDeviceTarget.Speaker:
                return AudioSpkr.InputDeviceGuid;
            case AudioDeviceTarget.Handset:
                return Audio.HsInputDeviceGuid;
            case AudioDeviceTarget.HandsetRightAudio:
                return Audio.HsInputDeviceGuidR;
            default:
                throw new ArgumentOutOfRangeException(nameof(audioDeviceTarget), audioDeviceTarget, null);
        }
    }
    /// <summary>
    /// Uses the same target mapping as GetInputDeviceGuid, for output device GUIDs.
    /// </summary>
    public string GetOutputDeviceGuid(AudioDeviceTarget audioDeviceTarget)
    {
        switch (audioDeviceTarget)
        {
            case AudioDeviceTarget.Speaker:
                return AudioSpkr.OutputDeviceGuid;
            case AudioDeviceTarget.Handset:
                return Audio.HsOutputDeviceGuid;
            case AudioDeviceTarget.HandsetRightAudio:
                return Audio.HsOutputDeviceGuidR;
            default:
                throw new ArgumentOutOfRangeException(nameof(audioDeviceTarget), audioDeviceTarget, null);
        }
    }
    /// <summary>
    /// Uses the same target mapping, returning input device names.
    /// </summary>
    public string GetInputDeviceName(AudioDeviceTarget audioDeviceTarget)
    {
        switch (audioDeviceTarget)
        {
            case AudioDeviceTarget.Speaker:
                return AudioSpkr.InputDevice;
            case AudioDeviceTarget.Handset:
                return Audio.HsInputDevice;
            case AudioDeviceTarget.HandsetRightAudio:
                return Audio.HsInputDeviceR;
            default:
                throw new ArgumentOutOfRangeException(nameof(audioDeviceTarget), audioDeviceTarget, null);
        }
    }
    /// <summary>
    /// Uses the same target mapping, returning output device names.
    /// </summary>
    public string GetOutputDeviceName(AudioDeviceTarget audioDeviceTarget)
    {
        switch (audioDeviceTarget)
        {
            case AudioDeviceTarget.Speaker:
                return AudioSpkr.OutputDevice;
            case AudioDeviceTarget.Handset:
                return Audio.HsOutputDevice;
            case AudioDeviceTarget.HandsetRightAudio:
                return Audio.HsOutputDeviceR;
            default:
                throw new ArgumentOutOfRangeException(nameof(audioDeviceTarget), audioDeviceTarget, null);
        }
    }
    #endregion

    #region Private Helpers

    /// <summary>
    /// Turns a downloaded record into a complete tree. Missing sections are created, and in the
    /// general, network, codec, misc and speaker sections, zero or empty fields get defaults. A
    /// field that really holds 0 or an empty string is replaced too: for example, Codec.BitRate 0
    /// becomes 64 while 32 stays 32.
    /// </summary>
    private UserPrefInfo Initialize(UserPref userPref)
    { // start method Initialize
        // The record's own Data object is reused and filled in place, so the caller's UserPref
        // sees the same changes.
        UserPrefInfo data = userPref?.Data;

        if (data == null)
            data = new UserPrefInfo();

        if (data.General == null)
            data.General = new General(); //init to empty pref

        InitialzeGeneral(data.General);

        if (data.Network == null)
            data.Network = new Network();

        InitializeNetwork(data.Network);

        if (data.Codec == null)
            data.Codec = new Codec();

        
        InitializeCode(data.Codec);

        if (data.Misc == null)
            data.Misc = new Misc();

       
        InitializeMisc(data.Misc);

        if (data.AudioSpkr == null)
            data.AudioSpkr = new AudioSpkr();

       
        // Handset equalizer values of 0 become 1 here, before the other speaker defaults are
        // applied.
        data.AudioSpkr.LeftHandsetEq = data.AudioSpkr.LeftHandsetEq == 0 ? 1 : data.AudioSpkr.LeftHandsetEq;
        data.AudioSpkr.RightHandsetEq = data.AudioSpkr.RightHandsetEq == 0 ? 1 : data.AudioSpkr.RightHandsetEq;
        InitializeAudioSpeaker(data.AudioSpkr);

        // These sections are only created when missing; none of their fields get defaults.
        if (data.Audio == null)
            data.Audio = new Audio();

        if (data.Pbx == null)
            data.Pbx = new Pbx();

        if (data.Broadcast == null)
            data.Broadcast = new Broadcast();

        if (data.CallAnalytics == null)
            data.CallAnalytics = new CallAnalytics();

        return data;
    } // end method Initialize

    /// <summary>
    /// Zero means unset: for example, AgcTargetLeveldBfs 0 becomes 6, while a stored 3 is kept.
    /// </summary>
    private void InitializeAudioSpeaker(AudioSpkr audioSpkr)
    {
        audioSpkr.NoiseSuppression = audioSpkr.NoiseSuppression == 0 ? 1 : audioSpkr.NoiseSuppression;
        audioSpkr.Aec = audioSpkr.Aec == 0 ? 1 : audioSpkr.Aec;
        audioSpkr.AgcTargetLeveldBfs = audioSpkr.AgcTargetLeveldBfs == 0 ? 6 : audioSpkr.AgcTargetLeveldBfs;
        audioSpkr.DelayAgnosticAec = audioSpkr.DelayAgnosticAec == 0 ? 1 : audioSpkr.DelayAgnosticAec;
    }

    /// <summary>
    /// Zero numbers and null or empty strings get defaults; for example, ReloginTimeoutSec 0
    /// becomes 28800 and DebugLevel 0 becomes 6.
    /// </summary>
    private void InitializeMisc(Misc misc)
    {
        misc.DebugLevel = misc.DebugLevel == 0 ? 6 : misc.DebugLevel;
        misc.BugLogUri = string.IsNullOrEmpty(misc.BugLogUri) ? "https://recordings.example/upload/logUpload.php" : misc.BugLogUri;
        misc.SoPrimarySsl = string.IsNullOrEmpty(misc.SoPrimarySsl) ? "https://signal.example:443" : misc.SoPrimarySsl;
        misc.SoSecondarySsl = string.IsNullOrEmpty(misc.SoSecondarySsl) ? "https://signal.example:443" : misc.SoSecondarySsl;
        misc.IceDebug = string.IsNullOrEmpty(misc.IceDebug) ? "both" : misc.IceDebug;
        misc.QosIntervalRateSec = misc.QosIntervalRateSec == 0 ? 600 : misc.QosIntervalRateSec;
        misc.ReloginTimeoutSec = misc.ReloginTimeoutSec == 0 ? 28800 : misc.ReloginTimeoutSec;
    }

    /// <summary>
    /// Only the bit rate has a default.
    /// </summary>
    private void InitializeCode(Codec codec)
    {
        codec.BitRate = codec.BitRate == 0 ? 64 : codec.BitRate;
    }

    /// <summary>
    /// VoiceDscp is a string, so a null or empty value gets the default "46" rather than a zero
    /// check.
    /// </summary>
    private void InitializeNetwork(Network network)
    {
        network.VoiceDscp = string.IsNullOrEmpty(network.VoiceDscp) ? "46" : network.VoiceDscp;
        network.QosReport = network.QosReport == 0 ? 2 : network.QosReport;
    }

    /// <summary>
    /// Fills the general section. Ring cadences are stored in their config string form from
    /// RingCadence, and ring tones are stored by name.
    /// </summary>
    private void InitialzeGeneral(General general)
    {
        general.VoiceRecordingScanSec = general.VoiceRecordingScanSec == 0 ? 20 : general.VoiceRecordingScanSec;
        general.RecordingServerUri = string.IsNullOrEmpty(general.RecordingServerUri) ? "https://recordings.example/upload/recUpload.php" : general.RecordingServerUri;
        general.OnHookRing = string.IsNullOrEmpty(general.OnHookRing) ? RingCadence.Continuous.ToConfigString() : general.OnHookRing;
        general.OnHookRingTone = string.IsNullOrEmpty(general.OnHookRingTone) ? "Modern Ring 1" : general.OnHookRingTone;
        general.OffHookRing = string.IsNullOrEmpty(general.OffHookRing) ? RingCadence.Single.ToConfigString() : general.OffHookRing;
        general.OffHookRingTone = string.IsNullOrEmpty(general.OffHookRingTone) ? "Plain Ring" : general.OffHookRingTone;
        general.ColorScheme = string.IsNullOrEmpty(general.ColorScheme) ? "#FF165788" : general.ColorScheme;
        general.AudioHistoryMaxRecordTimeSec = general.AudioHistoryMaxRecordTimeSec == 0 ? 30 : general.AudioHistoryMaxRecordTimeSec;
        general.AudioHistoryCallRecordShowTimeSec = general.AudioHistoryCallRecordShowTimeSec == 0 ? 14400 : general.AudioHistoryCallRecordShowTimeSec;
        general.BroadcastOpt = !general.BroadcastOpt || general.BroadcastOpt;
        general.UiVer = general.UiVer == 0 ? 1 : general.UiVer;
        general.NewConnectionPeriod = general.NewConnectionPeriod == 0 ? 24 : general.NewConnectionPeriod;
        general.Region = general.Region == 0 ? 1 : general.Region;
        general.KeepAliveTimeMs = general.KeepAliveTimeMs == 0 ? 8000 : general.KeepAliveTimeMs;
        general.KeepAliveTimeoutMs = general.KeepAliveTimeoutMs == 0 ? 25000 : general.KeepAliveTimeoutMs;
    }

    /// <summary>
    /// Writes two summary lines, then one line per public property of this class with each value as
    /// JSON. For an unloaded cache, the summary values come out empty and the property lines show
    /// null.
    /// </summary>
    public void LogSettings()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("User Prefs Download completed , VoiceRecording: ");
        sb.Append(General?.VoiceRecording);
        sb.Append(", LocalRecording Enabled: ");
        sb.Append(CallAnalytics?.EnableLocalRecording);

        // Shows the local recording URI when local recording is on, otherwise the server URI when
        // voice recording is on, otherwise neither.
        if (CallAnalytics?.IsLocalRecordingEnabled() == true)
        {
            sb.Append(", Local URI: ");
            sb.Append(CallAnalytics?.LocalRecordingUri);
        }
        else if (General?.VoiceRecording == true)
        {
            sb.Append(", RecordingServerUri: ");
            sb.Append(General?.RecordingServerUri);
        }

        sb.Append(", LocalRecording Enabled: ");
        sb.Append(CallAnalytics?.EnableLocalRecording);
        sb.Append(", RecordingStorage: ");
        sb.Append(CallAnalytics?.RecordingStorage);

        // The first summary goes to both the default and GUI loggers; the later lines use the
        // plain Info overload.
        _logService.Info(sb.ToString(), Loggers.Default, Loggers.Gui);
        sb.Clear();
        sb.Append(" VoiceRecordingEncryption: ");
        sb.Append(General?.VoiceRecordingEncryption);
        sb.Append(", EnableFastRecUploader: ");
        sb.Append(General?.EnableFastRecUploader);
        sb.Append(", SpkrAutoConnectVc: ");
        sb.Append(General?.SpkrAutoConnectVc);
        sb.Append(", GlobalMute: ");
        sb.Append(General?.GlobalMute);
        sb.Append(", IntercomMute: ");
        sb.Append(General?.IntercomMute);
        sb.Append(", Privacy: ");
        sb.Append(General?.PrivacyDefault);
        sb.Append(", MultiPress Enabled ");
        sb.Append(General?.IsMultiPressEnabled);
        sb.Append(", DisableOnLockedScreen: ");
        sb.Append(General?.DisableOnLockedScreen);
        sb.Append(", Max Shoutdown Count: ");
        sb.Append(General?.MaxShoutdownCount);
        sb.Append(", AppType: ");
        sb.Append(General?.AppType);
        sb.Append(", DialToneProducts: ");
        sb.Append(General?.DialToneProducts);
        sb.Append(", IsRemote: ");
        sb.Append(General?.IsRemote);
        sb.Append(", WarningToneEnabled: ");
        sb.Append(General?.WarningToneEnabled);
        sb.Append(", EnableSecureTurn: ");
        sb.Append(Misc?.EnableSecureTurn);
        sb.Append(", IceDebug: ");
        sb.Append(Misc?.IceDebug);
        sb.Append(", Region: ");
        sb.Append(General?.Region);
        sb.Append(General?.RecordingFileExpiryInSeconds);

        // Stun server info is added only when the user info cache holds a value.
        if (_userInfoCacheService?.Value != null)
        {
            sb.Append(", StunServers: ");
            sb.Append(_userInfoCacheService.Value.StunServerInfo());
        }

        _logService.Info(sb.ToString());
        sb.Clear();

        // Reflection picks up every public property, including Version, IsLoaded and Gbtn, not
        // just the preference sections.
        PropertyInfo[] myPropertyInfo = this.GetType().GetProperties();

        foreach (var pro in myPropertyInfo)
        {
            string json = JsonConvert.SerializeObject(pro.GetValue(this));
            _logService.Info(pro.Name + "=\"" + json + "\"");
        }
    }

    #endregion

} // end class UserPreferenceCacheService

} // end namespace
