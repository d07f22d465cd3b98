/*
 * Holds the string identifiers for a set of named operations as constants. The operations cover
 * statistics, volume and audio settings, log levels, buttons, virtual-channel connection, window
 * and session control, test tones and loads, sockets, PBX calls and a few queries. Code that
 * builds these names and code that matches them share one spelling this way. Each value is a
 * camelCase literal, and matching on it is case-sensitive unless the caller chooses otherwise.
 */
namespace QuabeVia
{
    /// <summary>
    /// These are const fields, so each value is compiled into every assembly that uses it. Changing
    /// a value therefore means rebuilding those assemblies as well, or the two sides will disagree
    /// on the name.
    /// </summary>
    public static class DiagTypes
    {
        public const string ReadStats = "readStats";
        public const string GetCounters = "getCounters";
        public const string UpdateVersion = "updateVersion";
        public const string GetLog = "getLog";
        public const string GetVolumes = "getVolumes";
        public const string SetChVolume = "setChVolume";
        public const string SetLogLevel = "setLogLevel";
        public const string SetMicVolume = "setMicVolume";
        public const string SetSpeakerVolume = "setSpeakerVolume";
        public const string ReadAudioSettings = "readAudioSettings";
        public const string ApplyAudioSettings = "applyAudioSettings";
        public const string ChangeUserProp = "changeUserProp";
        public const string PressButton = "pressButton";
        public const string ReleaseButton = "releaseButton";
        public const string GlobalReleaseButton = "globalReleaseButton";
        /// <summary>
        /// The value keeps an upper-case "VC" while the member name uses "Vc", so match on the
        /// string value and not on the member name.
        /// </summary>
        public const string ConnectVc = "connectVC";
        public const string DisconnectVc = "disconnectVC";
        public const string SelectDevice = "selectDevice";
        public const string ResetWindowPosition = "resetWindowPosition";
        public const string Close = "close";
        public const string Logoff = "logoff";
        public const string Relogin = "relogin";
        public const string Restart = "restart";
        public const string EnableUpdater = "enableUpdater";
        public const string StartWave = "startWave";
        public const string StopWave = "stopWave";
        public const string StartLoad = "startLoad";
        public const string StopLoad = "stopLoad";
        public const string PlayTone = "playTone";
        public const string RunLoopbackTest = "runLoopbackTest";
        public const string SetCheckDistortion = "setCheckDistortion";
        public const string ClientDisconnectSocket = "clientDisconnectSocket";
        public const string ServerDisconnectSocket = "serverDisconnectSocket";
        public const string TestBackupServers = "testBackupServers";
        public const string Heartbeat = "heartbeat";
        public const string PbxOpen = "pbxOpen";
        public const string PbxClose = "pbxClose";
        public const string PbxDial = "pbxDial";
        public const string PbxAutoAnswer = "pbxAutoAnswer";
        public const string PbxReadStats = "pbxReadStats";
        /// <summary>
        /// The four log-level identifiers are separate constants from SetLogLevel above, and each
        /// one carries its own level in its name.
        /// </summary>
        public const string LogLevelWarn = "logLevelWarn";
        public const string LogLevelInfo = "logLevelInfo";
        public const string LogLevelDebug = "logLevelDebug";
        public const string LogLevelTrace = "logLevelTrace";
        public const string CleanupSqlite = "cleanupSqlite";
        public const string TurnDownChannelVolume = "turnDownChannelVolume";
        /// <summary>
        /// The member name and the value differ in word order: the string is "queryCRWS", not
        /// "CRWSQuery".
        /// </summary>
        public const string CRWSQuery = "queryCRWS";
        /// <summary>
        /// Here the casing differs the other way: the member name ends in "ID" and the value ends
        /// in "Id".
        /// </summary>
        public const string ReadSfuSocketID = "readSfuSocketId";
        public const string ReadButtonInfo = "readButtonInfo";
        public const string MuteMicrophone = "muteMicrophone";
        public const string SetSignal = "setSignal";
    }
}
