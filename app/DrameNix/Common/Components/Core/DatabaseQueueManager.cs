/*
 * Creates and upgrades the schema of the per-user SQLite queue database. The base Start calls
 * CreateSqliteDb and then the CheckAndMoveDb override here. That override opens its own connection
 * and creates every table that is missing. It adds and back-fills columns that older files lack,
 * and drops tables whose shape is out of date so they are recreated empty. It then logs the SQLite
 * version and closes. Only after that does Start open the shared Connection that all later queries
 * use. QuabeViaSqlite supplies the file name that ends SqliteDbFilePath.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using C9Logging.Contracts;
using Dapper;

namespace DrameNix.Common.Components.Core
{
    /// <summary>
    /// IDisposable is met by the public Dispose inherited from the base class, which itself does
    /// not declare the interface.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class DatabaseQueueManager : DatabaseQueueManagerBase, IDatabaseQueueManager, IDisposable
    {
        /// <summary>
        /// Lists the same 27 columns, in the same order, as UniversalActivityRecordsColumns. CREATE
        /// TABLE IF NOT EXISTS leaves an existing table untouched. Older files therefore get new
        /// columns only through the drop checks in CheckAndMoveDb, which discard their rows.
        /// </summary>
        private const string CreateUniversalActivityRecordsSql =
                        @"CREATE TABLE IF NOT EXISTS Universal_Activity_Records(
                                                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            CrType VARCHAR(20) NOT NULL,
                                                            ArType VARCHAR(20) NOT NULL,
                                                            ArSource VARCHAR(20) NOT NULL,
                                                            Cr VARCHAR(20) NOT NULL,
                                                            CrEvent VARCHAR(20),
                                                            CrActive VARCHAR(20),
                                                            File VARCHAR(200),
                                                            Iface VARCHAR(20),
                                                            UcId VARCHAR(50) NOT NULL,
                                                            UsId VARCHAR(30) NOT NULL,
                                                            VcId VARCHAR(20),
                                                            VcInst VARCHAR(20),
                                                            ROpt VARCHAR(20) NOT NULL,
                                                            Ts VARCHAR(20) NOT NULL,
                                                            Ver VARCHAR(20) NOT NULL,
                                                            TsNow VARCHAR(20) NOT NULL,
                                                            ConnectionId VARCHAR(20),
                                                            ButtonName VARCHAR(20),
                                                            GroupId VARCHAR(10),
                                                            FarEndContactname VARCHAR(20),
                                                            ConnectedNumbers VARCHAR(100),
                                                            ExtLine VARCHAR(5),
                                                            MyNumber VARCHAR(20),
                                                            Duration VARCHAR(12),
                                                            Offset INTEGER,
                                                            FarEndUsers TEXT
                                                            )";
        /// <summary>
        /// The column is spelled Timestamp here. CreateColumnIfNotExists compares names
        /// case-insensitively, so a table created from this statement already passes the TimeStamp
        /// check and gets no extra column.
        /// </summary>
        private const string CreateActivityRecordsSql =
            @"CREATE TABLE IF NOT EXISTS Activity_Records(
                                                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            User varchar(20) NOT NULL,
                                                            ArType varchar(20) NOT NULL,
                                                            ArSource varchar(20) NOT NULL,
                                                            Notes varchar(1000) NOT NULL,
                                                            Timestamp DATETIME
                                                            )";

        /// <summary>
        /// Uses the table-constraint form PRIMARY KEY (Id AUTOINCREMENT). Timestamp is filled by
        /// SQLite with the UTC insert time when an insert omits it.
        /// </summary>
        private const string CreateExpectedRecordingDataSql =
            @"CREATE TABLE IF NOT EXISTS Recording_Stopped_Data(
                        Id                  INTEGER,
                        Filename            VARCHAR(260)                            NOT NULL,
                        FileExtension       VARCHAR(260)                            NOT NULL,
                        C9Ref               VARCHAR(260)                            NULL,
                        ButtonMuted         INTEGER                                 NULL,
                        Device              VARCHAR(50)                             NULL,
                        GloballyMuted       INTEGER                                 NULL,
                        HasNeighborTalk     INTEGER                                 NULL,
                        NoiseDurationRxMs   INTEGER                                 NULL,
                        NoiseDurationTxMs   INTEGER                                 NULL,
                        PeakNoiseLevelRx    INTEGER                                 NULL,
                        PeakNoiseLevelTx    INTEGER                                 NULL,
                        PeakSpeechLevelRx   INTEGER                                 NULL,
                        PeakSpeechLevelTx   INTEGER                                 NULL,
                        PeakLevel           INTEGER                                 NULL,
                        SizeInBytes         INTEGER                                 NULL,
                        SpeechDurationRxMs  INTEGER                                 NULL,
                        SpeechDurationTxMs  INTEGER                                 NULL,
                        HasUnknownError     INTEGER                                 NULL,
                        Timestamp           DATETIME  DEFAULT CURRENT_TIMESTAMP     NOT NULL,
                        PRIMARY KEY (Id AUTOINCREMENT))";

        /// <summary>
        /// Id is a plain INTEGER PRIMARY KEY without AUTOINCREMENT, so SQLite may reuse the id of a
        /// deleted highest row. Timestamp has no default, so inserts that omit it store NULL.
        /// </summary>
        private const string CreateCallRecordUploadRetriesSql =
            @"CREATE TABLE IF NOT EXISTS Call_Record_Upload_Retries(
                                  Id INTEGER PRIMARY KEY,
                                  UploadTries INTEGER DEFAULT 0,
                                  CrType VARCHAR(20) NOT NULL,
                                  CallRecord TEXT NOT NULL,
                                  FileBytes BLOB NOT NULL,
                                  FileName VARCHAR(200),
                                  Timestamp DATETIME)";

        /// <summary>
        /// Copies only RecordingMetadata rows whose CrType is set and tags each with
        /// RecordingStorage 'Cloud'. TimeStamp and MatchedWithCR take their column defaults. Both
        /// tables must exist or the statement fails.
        /// </summary>
        private const string MetaDataMigration =
                         @"INSERT INTO Activity_Records_V2(
                                  User,
                                  ArType,
                                  Notes,
                                  UcId,
                                  Ts,
                                  RecordingStorage)
                                  SELECT User,
                                  ArType,
                                  Notes,
                                  UcId,
                                  Ts,
                                  'Cloud'
                                  FROM RecordingMetadata WHERE CrType IS NOT NULL";

        /// <summary>
        /// Targets Call_Record_Upload_Retries and is run only right after its TimeStamp column has
        /// been added, so that pre-existing rows get a time instead of NULL.
        /// </summary>
        private const string UpdateCallRecordNotificationRetriesTimeStamp =
            "UPDATE Call_Record_Upload_Retries SET TimeStamp = current_timestamp where TimeStamp is NULL";

        /// <summary>
        /// Back-fills Activity_Records rows left NULL when CheckAndMoveDb has just added the
        /// TimeStamp column.
        /// </summary>
        private const string UpdateActivityRecordTimeStamp = "UPDATE Activity_Records SET TimeStamp = current_timestamp where TimeStamp is NULL";

        /// <summary>
        /// TimeStamp defaults to the insert time, so inserts may leave it out.
        /// </summary>
        private const string CreateActivityRecordsV2Sql =
            @"CREATE TABLE IF NOT EXISTS Activity_Records_V2(
                                                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            UcId VARCHAR(50) NOT NULL,
                                                            Ts VARCHAR(20) NOT NULL,
                                                            C9RefNum VARCHAR(50),
                                                            User varchar(20) NOT NULL,
                                                            ArType varchar(20) NOT NULL,
                                                            Notes varchar(1000) NOT NULL,
                                                            TimeStamp DATETIME DEFAULT CURRENT_TIMESTAMP,
                                                            MatchedWithCR BOOLEAN DEFAULT(FALSE),
                                                            RecordingStorage VARCHAR(20)
                                                            )";

        /// <summary>
        /// ReadyForUpload starts false and FailedUploadAttempts starts at 0 for each new row.
        /// </summary>
        private const string CreateCallRecordsSql =
            @"CREATE TABLE IF NOT EXISTS Call_Records(
                                                            Id INTEGER PRIMARY KEY AUTOINCREMENT,
                                                            C9RefNum VARCHAR(50),
                                                            UcId VARCHAR(50) NOT NULL,
                                                            Ts VARCHAR(20) NOT NULL,
                                                            ReadyForUpload BOOLEAN DEFAULT(FALSE),
                                                            RecordingFile VARCHAR(260),
                                                            UploadSource varchar(20) NOT NULL,
                                                            RecordingStorage VARCHAR(20),
                                                            FailedUploadAttempts INTEGER DEFAULT 0
                                                            )";

        /// <summary>
        /// Every detail column is NOT NULL, so an insert must supply all of them. Only UploadTries
        /// and Timestamp have defaults.
        /// </summary>
        private const string CreateCallRecordNotificationRetriesSql =
            @"CREATE TABLE IF NOT EXISTS Call_Record_Notification_Retries(
                                  Id INTEGER PRIMARY KEY,
                                  UploadTries INTEGER DEFAULT 0,
                                  HostName VARCHAR(15) NOT NULL,
                                  ResponseCode VARCHAR(10) NOT NULL,
                                  ResponseText TEXT NOT NULL,
                                  RecordingServerUrl VARCHAR(255) NOT NULL,
                                  RecordingServerIp VARCHAR(60) NOT NULL,
                                  FileName VARCHAR(200) NOT NULL,
                                  Checksum VARCHAR(32) NOT NULL,
                                  Timestamp DATETIME DEFAULT CURRENT_TIMESTAMP)";

        /// <summary>
        /// Becomes the last path segment of SqliteDbFilePath. Without this override the base
        /// property is null and building the path throws.
        /// </summary>
        protected override string QuabeViaSqlite => "QuabeVia.sqlite";

        /// <summary>
        /// Only stores the logger; no file or connection work happens until Start.
        /// </summary>
        public DatabaseQueueManager(ILogService logService) : base(logService) { }

        /// <summary>
        /// Runs inside Start before the shared Connection exists, so it opens a separate
        /// connection. An exception here reaches Start's catch, which logs it and returns false
        /// without setting IsStarted.
        /// </summary>
        protected override void CheckAndMoveDb()
        {
            var connection = new SQLiteConnection("Data Source=" + SqliteDbFilePath);
            connection.Open();
            // auto_vacuum=1 (FULL) must run before the first CREATE TABLE, because SQLite applies
            // a change to it on a database that already has tables only after a VACUUM.
            new SQLiteCommand("PRAGMA auto_vacuum=1;", connection).ExecuteNonQuery();

            new SQLiteCommand(CreateActivityRecordsSql, connection).ExecuteNonQuery();
            // True only when the column was actually added, so the back-fill touches only older
            // files.
            if (CreateColumnIfNotExists(connection, "Activity_Records", "TimeStamp", "DateTime"))
            {
                new SQLiteCommand(UpdateActivityRecordTimeStamp,connection).ExecuteNonQuery();
            }

            // The command is built first but run only after the drop check, so a table missing Id
            // is dropped and then recreated with the current columns.
            var callRecordUploadRetriesCommand = new SQLiteCommand(CreateCallRecordUploadRetriesSql, connection);
            DropTableIfColumnNotExists(connection, "Call_Record_Upload_Retries", "Id");
            callRecordUploadRetriesCommand.ExecuteNonQuery();

            // Same add-then-back-fill step as Activity_Records, for the upload retry table.
            if (CreateColumnIfNotExists(connection, "Call_Record_Upload_Retries", "TimeStamp", "DateTime"))
            {
                new SQLiteCommand(UpdateCallRecordNotificationRetriesTimeStamp, connection).ExecuteNonQuery();
            }

            // Either missing column drops the table, losing its rows, before it is recreated
            // below. For a brand new file both checks drop nothing.
            var universalActRecordCommmand = new SQLiteCommand(CreateUniversalActivityRecordsSql, connection);
            DropTableIfColumnNotExists(connection, "Universal_Activity_Records", "FarEndUsers");
            DropTableIfColumnNotExists(connection, "Universal_Activity_Records", "ConnectionId");
            universalActRecordCommmand.ExecuteNonQuery();

            // These four tables are only created if missing; no column checks run for them.
            new SQLiteCommand(CreateActivityRecordsV2Sql, connection).ExecuteNonQuery();
            new SQLiteCommand(CreateExpectedRecordingDataSql, connection).ExecuteNonQuery();

            new SQLiteCommand(CreateCallRecordsSql, connection).ExecuteNonQuery();
            new SQLiteCommand(CreateCallRecordNotificationRetriesSql, connection).ExecuteNonQuery();

            _logService.Info("sqlite_version=" + GetSqliteVersion(connection), Loggers.Remote);
            connection.Close();
        }

        /// <summary>
        /// If the insert throws, for example because RecordingMetadata does not exist, control
        /// jumps to the catch. The source table is then kept rather than dropped, so the copy can
        /// be attempted again.
        /// </summary>
        private void MigrateMetaDataToActivityRecords(SQLiteConnection connection)
        {
            try
            {
                new SQLiteCommand(MetaDataMigration, connection).ExecuteNonQuery();
                DropTableIfExists(connection, "RecordingMetadata");
            }
            catch (Exception exception)
            {
                _logService.Error(exception, $"Problem encountered migrating metadata to ActivityRecords. Exception: {exception}");
            }
        }

        /// <summary>
        /// Builds a new array on every read, so a caller changing it does not affect others.
        /// </summary>
        public string[] UniversalActivityRecordsColumns =>
            new[] { "Id", "CrType", "ArType", "ArSource", "Cr", "CrEvent", "CrActive", "File", "Iface", "UcId", "UsId", "VcId",
            "VcInst", "ROpt", "Ts", "Ver", "TsNow", "ConnectionId", "ButtonName", "GroupId", "FarEndContactname", "ConnectedNumbers",
            "ExtLine", "MyNumber", "Duration", "Offset", "FarEndUsers" };
    }
}
