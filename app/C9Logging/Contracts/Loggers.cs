// Stands in for the C9Logging.Contracts logger names, which no part holds; written from LogService
// in Components/Logging and the names its callers pass.
namespace C9Logging.Contracts
{
    /// <summary>
    /// The loggers a log call can go to. Default is 0, so default(Loggers) is the Default logger.
    /// LogService writes to the first eight once they are set up; an event for any other name
    /// reaches only the log history. The last four are other names callers use for the same
    /// loggers.
    /// </summary>
    public enum Loggers
    {
        Default = 0,
        C9Zeus,
        QuabeVia,
        C9Syslog,
        GatewayEvent,
        ActivityRecords,
        Gateway,
        CloudHub,
        BroadWorks,
        CallRecording,
        Console,
        Core,
        Csv,
        Database,
        Db,
        Dev,
        Diagnostics,
        DrameNix,
        Es,
        File,
        FileSystem,
        GDNA,
        General,
        Gui,
        Hardware,
        Hidden,
        Intercom,
        Kaizen,
        KPI,
        Local,
        LogFile,
        Own,
        PerformanceTest,
        Recording,
        Remote,
        Session,
        SocketObject,
        Splunk,
        UploadFile,
        Usage,
        WindowsEvent,
        C9SysLog = C9Syslog,
        C9ZeusLog = C9Zeus,
        Cloudhub = CloudHub,
        ActivityRecord = ActivityRecords
    }
}
