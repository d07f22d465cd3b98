// Stands in for RecordingQueueDatabaseManager, which no part holds: the per-user database of the
// recording upload queue, on DatabaseQueueManagerBase as DatabaseQueueManager is. Its one table
// holds the columns that BlockingFileCollection writes and RecordingFileQueueItem reads.
using System.Data.SQLite;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.Core
{
    public class RecordingQueueDatabaseManager : DatabaseQueueManagerBase, IRecordingQueueDatabaseManager
    {
        /// <summary>
        /// Path is unique, so a file queued twice is ignored (INSERT OR IGNORE); Timestamp is the
        /// time from which the row may be taken.
        /// </summary>
        private const string CreateRecordingFileQueueSql =
            @"CREATE TABLE IF NOT EXISTS RecordingFileQueue(
                        Id INTEGER PRIMARY KEY AUTOINCREMENT,
                        Path VARCHAR(260) NOT NULL UNIQUE,
                        UploadStatus VARCHAR(20),
                        RecordingStorage VARCHAR(20),
                        FileBytes BLOB,
                        MediaDurationMilliseconds INTEGER,
                        TransmittedSpeechDuration INTEGER,
                        ReceivedSpeechDuration INTEGER,
                        FileCreationTimeUtc DATETIME,
                        LastFileWriteTime DATETIME,
                        CloudUploadFailureReportedReason VARCHAR(200),
                        LocalUploadFailureReportedReason VARCHAR(200),
                        CloudUploadFailureCount INTEGER DEFAULT 0,
                        Timestamp DATETIME DEFAULT CURRENT_TIMESTAMP)";

        protected override string QuabeViaSqlite => "RecordingQueue.sqlite";

        public RecordingQueueDatabaseManager(ILogService logService) : base(logService) { }

        protected override void CheckAndMoveDb()
        {
            using (var connection = new SQLiteConnection("Data Source=" + SqliteDbFilePath))
            {
                connection.Open();
                new SQLiteCommand(CreateRecordingFileQueueSql, connection).ExecuteNonQuery();
            }
        }
    }
}
