namespace QuabeVia
{
    /// <summary>
    /// Reason codes sent along with diagnostic commands.
    /// </summary>
    public static class DiagReasons
    {
        /// <summary>
        /// Duplicate login reason
        /// </summary>
        public const string DuplicateLogin = "duplogin";
    }

    /// <summary>
    /// List of constants which are mainly the names of diagnostic task (e.g. Close, Logoff etc.)
    /// </summary>
    public static class DiagTypes
    {
        /// <summary>
        /// Read counters such as network bytes sent etc.
        /// This diagnostic task is called when clicking on the "Refresh counters" button from the UI.
        /// </summary>
        public const string ReadStats = "readStats";

        /// <summary>
        /// Get counters such as network bytes sent etc.
        /// This diagnostic task is called when clicking on the "Start log" button from the UI.
        /// Printed section will append the text <code>ulogs</code> to the title, like this:
        /// "SectionTitle ulogs"
        /// </summary>
        public const string GetCounters = "getCounters";

        /// <summary>
        /// Update the application when "Check for update" is pressed from diagnostic window.
        /// </summary>
        public const string UpdateVersion = "updateVersion";

        /// <summary>
        /// Print the application's log file.
        /// </summary>
        public const string GetLog = "getLog";

        /// <summary>
        /// Get current speaker and microphone volumes, and channel volumes.
        /// </summary>
        public const string GetVolumes = "getVolumes";

        /// <summary>
        /// Set channel input volume.
        /// </summary>
        public const string SetChVolume = "setChVolume";

        /// <summary>
        /// Set application log level.
        /// </summary>
        public const string SetLogLevel = "setLogLevel";

        /// <summary>
        /// Set microphone volume.
        /// </summary>
        public const string SetMicVolume = "setMicVolume";

        /// <summary>
        /// Set speaker volume.
        /// </summary>
        public const string SetSpeakerVolume = "setSpeakerVolume";

        /// <summary>
        /// Print audio settings.
        /// This is what when you click on the "Refresh audio settings" button in the diagnostic window UI.
        /// </summary>
        public const string ReadAudioSettings = "readAudioSettings";

        /// <summary>
        /// Re-initialize audio settings that have been read.
        /// This is what happens if you switch on another headset while the application is running.
        /// </summary>
        public const string ApplyAudioSettings = "applyAudioSettings";

        /// <summary>
        /// Send a "ctype" message to the server, with attribute value pairs as described in the message.
        /// </summary>
        public const string ChangeUserProp = "changeUserProp";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string PressButton = "pressButton";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string ReleaseButton = "releaseButton";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string GlobalReleaseButton = "globalReleaseButton";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string ConnectVc = "connectVC";

        /// <summary>
        /// Interrupts the connection of a single connection (virtual circuit).
        /// This kill the transmit and receive threads for that virtual circuit.
        /// </summary>
        public const string DisconnectVc = "disconnectVC";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string SelectDevice = "selectDevice";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string ResetWindowPosition = "resetWindowPosition";

        /// <summary>
        /// Informs the diagnostic processor of the close command.
        /// </summary>
        public const string Close = "close";

        /// <summary>
        /// Log off all connections but keep the application running.
        /// </summary>
        public const string Logoff = "logoff";

        /// <summary>
        /// Log off connections and then attempt to log back in to them.
        /// </summary>
        public const string Relogin = "relogin";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string Restart = "restart";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string EnableUpdater = "enableUpdater";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string StartWave = "startWave";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string StartWaveLocal = "startWaveLocal";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string StopWave = "stopWave";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string StartLoad = "startLoad";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string StopLoad = "stopLoad";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string PlayTone = "playTone";

        /// <summary>
        /// Run a loopback test, sending outbound RTP packets back at yourself.
        /// The packet contains a timestamp which is validated by the receiver.
        /// Used to determine if there is any problem with network performance.
        /// </summary>
        public const string RunLoopbackTest = "runLoopbackTest";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string SetCheckDistortion = "setCheckDistortion";

        /// <summary>
        /// Kills the client-to-server socket as if there were a connection error.
        /// </summary>
        public const string ClientDisconnectSocket = "clientDisconnectSocket";

        /// <summary>
        /// Kills the server-to-client socket as if there were a connection error.
        /// </summary>
        public const string ServerDisconnectSocket = "serverDisconnectSocket";

        /// <summary>
        /// Runs a test to ensure that backup servers are correct and up and running by querying them.
        /// </summary>
        public const string TestBackupServers = "testBackupServers";

        /// <summary>
        /// Heartbeat to determine liveness.
        /// </summary>
        public const string Heartbeat = "heartbeat";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string PbxOpen = "pbxOpen";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string PbxClose = "pbxClose";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string PbxDial = "pbxDial";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string PbxAutoAnswer = "pbxAutoAnswer";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string PbxReadStats = "pbxReadStats";

        /// <summary>
        /// Log file will print messages with level Warn
        /// </summary>
        public const string LogLevelWarn = "logLevelWarn";

        /// <summary>
        /// Log file will print messages with level Info
        /// </summary>
        public const string LogLevelInfo = "logLevelInfo";

        /// <summary>
        /// Log file will print messages with level Debug
        /// </summary>
        public const string LogLevelDebug = "logLevelDebug";

        /// <summary>
        /// Log file will print messages with level Trace
        /// </summary>
        public const string LogLevelTrace = "logLevelTrace";

        /// <summary>
        ///  Cleanup the sqlite database
        /// </summary>
        public const string CleanupSqlite = "cleanupSqlite";

        /// <summary>
        /// Turn down the volume of each channel while still transmitting audio from any open channel
        /// </summary>
        public const string TurnDownChannelVolume = "turnDownChannelVolume";
        
        /// <summary>
        /// Send a CRWS query
        /// </summary>
        public const string CRWSQuery = "queryCRWS";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string ReadSfuSocketID = "readSfuSocketId";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string ReadButtonInfo = "readButtonInfo";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string MuteMicrophone = "muteMicrophone";

        /// <summary>
        /// Not implemented
        /// </summary>
        public const string SetSignal = "setSignal";        
    }
}
