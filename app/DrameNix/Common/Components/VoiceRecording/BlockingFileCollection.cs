/*
 * Keeps a persistent queue of recording files as rows of the SQLite table RecordingFileQueue,
 * where each row's UploadStatus records which destinations (Azure, Local, Both) still need the
 * file. Enqueue reads a file's timestamps and bytes from disk and inserts a row. TryPeek and
 * TryGetNextRecording hand out the oldest due row and then reset its Timestamp, so repeated calls
 * rotate through the queue. After an upload, UpdateCloudUploadStatus and UpdateLocalUploadStatus
 * narrow the status until it reaches Uploaded, and UpdateDeleteToNoneStatus finally removes the
 * row. Most methods throw OperationCanceledException once the queue database is disposed, and
 * otherwise log database errors and return a neutral result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Models;
using Dapper;

namespace DrameNix.Common.Components.VoiceRecording
{
    public class BlockingFileCollection : IBlockingFileCollection
    {
        private readonly ILogService _logService;
        /// <summary>
        /// Holds the RecordingFileQueue table. Most methods check its IsDisposed flag before their
        /// try block, so the resulting OperationCanceledException reaches the caller instead of
        /// being swallowed by the catch.
        /// </summary>
        private readonly IRecordingQueueDatabaseManager _recordingQueueDatabaseManager;
        /// <summary>
        /// Second database, holding Call_Record_Upload_Retries. Only GetUploadedEntries and
        /// IsExists read it, to cross-check file names against the queue.
        /// </summary>
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly ISystemIOService _io;

        public BlockingFileCollection(ILogService logService, IRecordingQueueDatabaseManager recordingQueueDatabaseManager, IDatabaseQueueManager databaseQueueManager, ISystemIOService systemIoService)
        {
            _logService = logService;
            _recordingQueueDatabaseManager = recordingQueueDatabaseManager;
            _databaseQueueManager = databaseQueueManager;
            _io = systemIoService;
        }

        /// <summary>
        /// Fills the item's file metadata from disk, then inserts one queue row. The method returns
        /// quietly, with only a warning, when the file is missing or no bytes are available. Insert
        /// failures are logged and not rethrown, so callers cannot tell a skipped item from a
        /// stored one.
        /// </summary>
        public void Enqueue(RecordingFileQueueItem item)
        {
            if (_recordingQueueDatabaseManager.IsDisposed)
            {
                throw new OperationCanceledException();                
            }

            const string sql = "INSERT OR IGNORE INTO RecordingFileQueue (Path, UploadStatus, FileBytes, MediaDurationMilliseconds, FileCreationTimeUtc, LastFileWriteTime, TransmittedSpeechDuration, ReceivedSpeechDuration, RecordingStorage) VALUES (@path, @uploadStatus, @filebytes, @duration, @creationtime, @lastwritetime, @transmittedSpeechDuration, @receivedSpeechDuration, @recordingStorage)";
            // The test is a case-sensitive suffix match, so "a.C9W" is treated as an ordinary file
            // and read in full.
            bool isC9WFile = item.Path.EndsWith(".c9w");

            // The existence check comes first, so neither reader below runs against a missing
            // path.
            if (!_io.FileExists(item.Path))
            {
                new LogEventBuilder(_logService).Message("Unable to read recording info.").Property("logPath", item.LogPath).Warn();
                return;
            }

            // The .c9w reader fills only the two timestamps and never FileBytes. For a .c9w item,
            // FileBytes must already be set by the caller, or the null check below ends the call.
            if (isC9WFile)
            {
                ReadC9WFileRecordingInfo(item);
            }
            else
            {
                ReadRecordingInfo(item);
            }

            // FileBytes is still null when ReadRecordingInfo caught a read error, or when a .c9w
            // item arrived without bytes.
            if (item.FileBytes == null)
            {
                new LogEventBuilder(_logService).Message("FileBytes NULL.").Property("logPath", item.LogPath).Warn();
                return;
            }

            _logService.Info(string.Format("{0} file length={1}", item.LogPath, item.FileBytes.Length), Loggers.File);

            try
            {                
                // A .c9w file is stored under its .opus name, so "/rec/a.c9w" is queued as
                // "/rec/a.opus", while FileExists below still checks the original .c9w path.
                string path = isC9WFile ? _io.PathChangeExtension(item.Path, ".opus") : item.Path;
                using (SQLiteCommand cmd = _recordingQueueDatabaseManager.CreateCommand(sql))
                {
                    cmd.Parameters.AddWithValue("@path", path);
                    cmd.Parameters.Add("@uploadStatus", DbType.String).Value = item.UploadStatus;
                    cmd.Parameters.AddWithValue("@filebytes", item.FileBytes);
                    cmd.Parameters.AddWithValue("@duration", item.MediaDurationMilliseconds);
                    cmd.Parameters.AddWithValue("@creationtime", item.FileCreationTimeUtc);
                    cmd.Parameters.AddWithValue("@lastwritetime", item.LastFileWriteTime);
                    cmd.Parameters.AddWithValue("@transmittedSpeechDuration", item.TransmittedSpeechDuration);
                    cmd.Parameters.AddWithValue("@receivedSpeechDuration", item.ReceivedSpeechDuration);
                    cmd.Parameters.Add("@recordingStorage", DbType.String).Value = item.UploadStatus;

                    // INSERT OR IGNORE yields 0 rows instead of an exception when the row
                    // conflicts with a uniqueness constraint, so an already-queued file only
                    // produces the RowsAffected=0 log line.
                    var rows = _recordingQueueDatabaseManager.ExecuteNonQuery(cmd);
                    if (rows > 0)
                    {
                        _logService.Info("Sqlite Enqueue finished for file " + item.Path, Loggers.File);
                    }

                    _logService.Info(string.Format("RowsAffected={0} FileExists={1} {2}", rows, _io.FileExists(item.Path), item.LogPath), Loggers.File);
                }
            }
            catch(Exception ex)
            {
                // Any exception from building or running the command is logged with the file's
                // existence and status, and the item is not queued.
                new LogEventBuilder(_logService).Message("Cannot add to RecordingFileQueue.")
                    .Property("FileExists", _io.FileExists(item.Path).ToString())
                    .Property("UploadStatus", item.UploadStatus.ToString())
                    .Exception(ex).Error();
            }
        }

        /// <summary>
        /// Reads both timestamps and the whole file into memory. If any read fails, the error is
        /// logged and the fields set so far keep their values, leaving FileBytes null for Enqueue
        /// to reject.
        /// </summary>
        private void ReadRecordingInfo(RecordingFileQueueItem item)
        {
            try
            {
                item.FileCreationTimeUtc = _io.FileCreationTimeUtc(item.Path);
                item.LastFileWriteTime = _io.FileGetLastWriteTime(item.Path);
                item.FileBytes = _io.FileReadAllBytes(item.Path);
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Could not read media file duration and info.").Property("LogPath", item.LogPath).Exception(ex).Error();
            }
        }

        /// <summary>
        /// There is no try block here, so an I/O exception from these reads propagates out of
        /// Enqueue before its own try block begins.
        /// </summary>
        private void ReadC9WFileRecordingInfo(RecordingFileQueueItem item)
        {
            item.FileCreationTimeUtc = _io.FileCreationTimeUtc(item.Path);
            item.LastFileWriteTime = _io.FileGetLastWriteTime(item.Path);
        }

        /// <summary>
        /// Pushes a row's Timestamp forward so the TryPeek-style selects, which require Timestamp
        /// &lt;= now, skip the row until the delay passes. A zero delay makes the row due
        /// immediately but moves it to the back of the Timestamp order.
        /// </summary>
        public void UpdateQueueTimeStamp(long id, int delayInSeconds = 0)
        {
            if (_recordingQueueDatabaseManager.IsDisposed)
            {
                throw new OperationCanceledException();
            }

            try
            {
                const string sql = "UPDATE RecordingFileQueue SET TimeStamp = {0} WHERE Id = @Id";

                // The delay is formatted into the SQL text as an SQLite modifier. For example,
                // delayInSeconds = 30 produces "SET TimeStamp = datetime('now','+30 seconds')",
                // and 0 produces "SET TimeStamp = CURRENT_TIMESTAMP".
                string delayInsert = delayInSeconds == 0 ? "CURRENT_TIMESTAMP" : string.Format("datetime('now','+{0} seconds')", delayInSeconds);

                using (SQLiteCommand cmd = _recordingQueueDatabaseManager.CreateCommand(string.Format(sql, delayInsert)))
                {
                    cmd.Parameters.Add("@Id", DbType.Int64).Value = id;
                    _recordingQueueDatabaseManager.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("UpdateQueueTimeStamp failed. Cannot take from RecordingFileQueue").Exception(ex).Error();
            }
        }

        /// <summary>
        /// Stores the reason in the cloud-failure column; a null reason is stored as an empty
        /// string by the shared helper.
        /// </summary>
        public void SetCloudUploadFailureReported(long id, string failureReason)
        {
            SetUploadFailureReported("CloudUploadFailureReportedReason", id, failureReason);                       
        }

        /// <summary>
        /// Same as the cloud variant, but writes the LocalUploadFailureReportedReason column.
        /// </summary>
        public void SetLocalUploadFailureReported(long id, string failureReason)
        {
            SetUploadFailureReported("LocalUploadFailureReportedReason", id, failureReason);
        }

        /// <summary>
        /// Overwrites the stored count with the given value rather than incrementing it, so the
        /// caller supplies the running total. Errors are logged with the id and count and not
        /// rethrown.
        /// </summary>
        public void SetCloudUploadFailureCount(long id, int failureCount)
        {
            if (_recordingQueueDatabaseManager.IsDisposed)
            {
                throw new OperationCanceledException();
            }

            try
            {
                const string sql = "UPDATE RecordingFileQueue SET CloudUploadFailureCount = @FailureCount WHERE Id = @Id";
                using (SQLiteCommand cmd = _recordingQueueDatabaseManager.CreateCommand(sql))
                {
                    cmd.Parameters.Add("@FailureCount", DbType.Int32).Value = failureCount;
                    cmd.Parameters.Add("@Id", DbType.Int32).Value = id;
                    _recordingQueueDatabaseManager.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService)
                    .Message("SetCloudUploadFailureCount failed. Cannot update RecordingFileQueue")
                    .Property("id", id.ToString())
                    .Property("failureCount", failureCount.ToString())
                    .Exception(ex)
                    .Error();
            }
        }

        /// <summary>
        /// The column name is formatted into the SQL text rather than bound as a parameter. Its
        /// only callers pass one of two fixed column names.
        /// </summary>
        private void SetUploadFailureReported(string reasonColumn, long id, string failureReason)
        {
            if (_recordingQueueDatabaseManager.IsDisposed)
            {
                throw new OperationCanceledException();
            }

            try
            {
                var sql = String.Format("UPDATE RecordingFileQueue SET {0} = @FailureReason WHERE Id = @Id", reasonColumn);
                using (SQLiteCommand cmd = _recordingQueueDatabaseManager.CreateCommand(sql))
                {
                    // A null reason becomes an empty string, so the column always receives a
                    // value.
                    cmd.Parameters.Add("@FailureReason", DbType.String).Value = failureReason ?? String.Empty;
                    cmd.Parameters.Add("@Id", DbType.Int32).Value = id;
                    _recordingQueueDatabaseManager.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService)
                    .Message(String.Format("Set{0} failed. Cannot update RecordingFileQueue", reasonColumn))
                    .Property("id", id.ToString())
                    .Property("failureReason", failureReason)
                    .Exception(ex)
                    .Error();
            }
        }

        /// <summary>
        /// Returns the least recently handed-out row that is due, then sets its Timestamp to now so
        /// the next call moves on to a different row. Despite the name, the row stays in the table.
        /// A database failure is logged and reported as false, the same result as an empty queue.
        /// </summary>
        public bool TryPeek(out RecordingFileQueueItem item, CancellationToken token, RecordingStorage recordingStorage)
        {
            if (_recordingQueueDatabaseManager.IsDisposed || token.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }

            // Rows whose Timestamp lies in the future, for example after UpdateQueueTimeStamp with
            // a delay, are excluded until that time arrives.
            var sql = "SELECT * FROM RecordingFileQueue WHERE Timestamp <= datetime('now')";
            // Azure and Local also accept Both, so a file bound for both destinations is offered
            // to either consumer. Any other recordingStorage value adds no status filter, and rows
            // of every status are considered.
            switch (recordingStorage)
            {
                case RecordingStorage.Azure:
                    sql += String.Format(" AND (UploadStatus == '{0}' OR UploadStatus == '{1}')", RecordingStorage.Azure, RecordingStorage.Both);
                    break;

                case RecordingStorage.Local:
                    sql += String.Format(" AND (UploadStatus == '{0}' OR UploadStatus == '{1}')", RecordingStorage.Local, RecordingStorage.Both);
                    break;
            }
            // Ascending Timestamp with LIMIT 1 picks the row that has waited longest. Bumping that
            // row's Timestamp afterwards produces round-robin order over due rows.
            sql += " ORDER BY Timestamp LIMIT 1";

            try
            {
#pragma warning disable 612
                RecordingFileQueueItem recordingItem = _recordingQueueDatabaseManager.Query<RecordingFileQueueItem>(sql).FirstOrDefault();
#pragma warning restore 612
                if (recordingItem != null)
                {
                    item = recordingItem;
                    // Both CURRENT_TIMESTAMP and datetime('now') are UTC in SQLite, so the bumped
                    // value compares consistently with the select's filter.
                    const string query = "UPDATE RecordingFileQueue SET TimeStamp = CURRENT_TIMESTAMP WHERE Id = @Id";
                    using (SQLiteCommand cmd = _recordingQueueDatabaseManager.CreateCommand(query))
                    {
                        cmd.Parameters.Add("@Id", DbType.Int64).Value = recordingItem.Id;
                        _recordingQueueDatabaseManager.ExecuteNonQuery(cmd);

                        new LogEventBuilder(_logService).Message("TryTake").Property("path", Path.GetFileName(item.Path)).Debug();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("TryPeak failed. Cannot take from RecordingFileQueue.").Exception(ex).Error();
            }

            // Reached when no row is due or when the select or update threw; item is always null
            // on a false return.
            item = null;
            return false;
        }

        /// <summary>
        /// Behaves like TryPeek with RecordingStorage.Azure: it selects the oldest due Azure or
        /// Both row and bumps its Timestamp so the next call returns another row.
        /// </summary>
        public bool TryGetNextRecording(out RecordingFileQueueItem item, CancellationToken token)
        {
            if (_recordingQueueDatabaseManager.IsDisposed || token.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }

            try
            {
                var query = String.Format(
                    "SELECT * FROM RecordingFileQueue WHERE Timestamp <= datetime('now') AND (UploadStatus == '{0}' OR UploadStatus == '{1}') ORDER BY Timestamp LIMIT 1",
                    RecordingStorage.Azure, RecordingStorage.Both
                );

#pragma warning disable 612
                RecordingFileQueueItem recordingItem = _recordingQueueDatabaseManager.Query<RecordingFileQueueItem>(query).FirstOrDefault();
#pragma warning restore 612
                if (recordingItem != null)
                {
                    item = recordingItem;
                    const string sql = "UPDATE RecordingFileQueue SET TimeStamp = CURRENT_TIMESTAMP WHERE Id = @Id";
                    using (SQLiteCommand cmd = _recordingQueueDatabaseManager.CreateCommand(sql))
                    {
                        cmd.Parameters.Add("@Id", DbType.Int64).Value = recordingItem.Id;
                        _recordingQueueDatabaseManager.ExecuteNonQuery(cmd);
                        new LogEventBuilder(_logService).Message("TryMake").Property("path", Path.GetFileName(item.Path)).Debug();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("TryGetNextRecording failed. Cannot take from RecordingFileQueue.").Exception(ex).Error();
            }

            item = null;
            return false;
        }

        /// <summary>
        /// Returns due rows whose upload work is finished (Uploaded or None), leaving out any whose
        /// path mentions a file name still listed in the retries table. Errors raised while
        /// building the query are logged and yield an empty sequence.
        /// </summary>
        public IEnumerable<RecordingFileQueueItem> GetUploadedEntries(CancellationToken token)
        {
            if (_recordingQueueDatabaseManager.IsDisposed || token.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }
      
            try
            {
                const string retriesQuery = "SELECT FileName FROM Call_Record_Upload_Retries";

                // The retry names are materialized into a list, so the filter below does not query
                // the second database again for every queue row.
                var retriesFileNames = _databaseQueueManager.Query<string>(retriesQuery).ToList();

                var uploadedRecordingQueueQuery = string.Format(
                    @"    SELECT *
                    FROM RecordingFileQueue
                    WHERE (UploadStatus = '{0}' OR UploadStatus = '{1}')
                    AND Timestamp <= datetime('now')",
                        RecordingStorage.Uploaded, RecordingStorage.None);

                var uploadedRecordingQueue = _recordingQueueDatabaseManager.Query<RecordingFileQueueItem>(uploadedRecordingQueueQuery);

                if (retriesFileNames.Any())
                {
                    // This is a substring match: a retry name "call42" excludes "/rec/call42.opus"
                    // and also "/rec/call421.opus". Null names are skipped. The Where filter is
                    // deferred, so it runs as the caller enumerates, outside this try block.
                    return uploadedRecordingQueue.Where(queueItem => !retriesFileNames.Any(retryFileName => retryFileName != null && queueItem.Path.Contains(retryFileName)));
                }
                
                return uploadedRecordingQueue;
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("GetUploadedEntries failed. Cannot take from RecordingFileQueue.").Exception(ex).Error();
            }

            return Enumerable.Empty<RecordingFileQueueItem>();            
        }

        /// <summary>
        /// Reports whether the name appears in either the queue or the retries table. On any error
        /// it logs and returns false, so a failed lookup reads as "not present".
        /// </summary>
        public bool IsExists(string fileName)
        {
            bool result = false;

            try
            {
                // The parameter is wrapped in % wildcards, so "abc" matches any path containing
                // it, such as "/rec/xabc.opus". SQLite's LIKE ignores ASCII case by default, and %
                // or _ characters inside fileName act as wildcards too.
                const string query = "SELECT Count(Id) FROM RecordingFileQueue WHERE Path LIKE '%'||@fileName||'%'";
#pragma warning disable 612
                result = _recordingQueueDatabaseManager.Query<int>(query, new { fileName }).First() > 0;
#pragma warning restore 612
                if (!result)
                {
                    // The retries database is queried only when the queue has no match.
                    result = _databaseQueueManager.Query<int>("SELECT Count(Id) FROM Call_Record_Upload_Retries WHERE FileName LIKE '%'||@fileName||'%'", new { fileName }).First() > 0;
                }
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Unable to retrieve Queue").Property("filename", Path.GetFileName(fileName)).Exception(ex).Error();
            }

            return result;
        }

        /// <summary>
        /// Reloads the current database row for item.Id. It returns null both when the row no
        /// longer exists and when the query fails, with the failure logged.
        /// </summary>
        public RecordingFileQueueItem GetRecordingQueueItemById(RecordingFileQueueItem item)
        {
            RecordingFileQueueItem result = null;
            try
            {
                const string query = "SELECT * FROM RecordingFileQueue WHERE Id = @Id";
#pragma warning disable 612
                result = _recordingQueueDatabaseManager.Query<RecordingFileQueueItem>(query, new { item.Id }).FirstOrDefault();
#pragma warning restore 612
            }
            catch(Exception ex)
            {
                new LogEventBuilder(_logService).Message("Cannot get RecordingQueueItem of RecordingFileQueue").Property("filename", Path.GetFileName(item.Path)).Exception(ex).Error();
            }

            return result;
        }

        /// <summary>
        /// Deletes the row by Id. Exactly one deleted row counts as success; zero rows, meaning the
        /// Id was already gone, is logged as an error and not thrown.
        /// </summary>
        private void Dequeue(RecordingFileQueueItem item)
        {
            if (_recordingQueueDatabaseManager.IsDisposed)
            {
                throw new OperationCanceledException();
            }

            try
            {
                const string sql = "DELETE FROM RecordingFileQueue WHERE Id=@Id";
                using (SQLiteCommand cmd = _recordingQueueDatabaseManager.CreateCommand(sql))
                {
                    cmd.Parameters.Add("@Id", DbType.Int64).Value = item.Id;
                    if (1 == _recordingQueueDatabaseManager.ExecuteNonQuery(cmd))
                    {
                        _logService.Info("Dequeue " + item.LogPath, Loggers.File);
                        return;
                    }
                }
                new LogEventBuilder(_logService).Message("Unable to delete from RecordingFileQueue").Property("filename", Path.GetFileName(item.LogPath)).Error();
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Unable to delete from RecordingFileQueue").Property("filename", Path.GetFileName(item.LogPath)).Exception(ex).Error();
            }
        }

        /// <summary>
        /// Counts every row regardless of status or Timestamp. On a query error it logs and returns
        /// 0, which looks the same as an empty queue.
        /// </summary>
        public int Count()
        {
            if (_recordingQueueDatabaseManager.IsDisposed)
            {
                throw new OperationCanceledException();
            }

            try
            {
#pragma warning disable 612
                return _recordingQueueDatabaseManager.Query<int>("SELECT COUNT(Id) FROM RecordingFileQueue").FirstOrDefault();
#pragma warning restore 612
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Cannot get COUNT of RecordingFileQueue").Exception(ex).Error();
            }

            return 0;
        }

        /// <summary>
        /// Re-reads the row so the transition starts from the stored status, not from the caller's
        /// possibly stale copy. It then removes Azure from the pending destinations: Azure becomes
        /// Uploaded and Both becomes Local.
        /// </summary>
        public void UpdateCloudUploadStatus(RecordingFileQueueItem item)
        {
            var updatedRecordingQueueItem = GetRecordingQueueItemById(item);

            if (updatedRecordingQueueItem == null)
            {
                return;
            }

            // Any other stored status, for example Local, or Uploaded from an earlier call, is
            // left unchanged, which makes repeated calls harmless.
            switch (updatedRecordingQueueItem.UploadStatus)
            {
                case RecordingStorage.Azure:
                    updatedRecordingQueueItem.UploadStatus = RecordingStorage.Uploaded;
                    UpdateStatus(updatedRecordingQueueItem);
                    break;

                case RecordingStorage.Both:
                    updatedRecordingQueueItem.UploadStatus = RecordingStorage.Local;
                    UpdateStatus(updatedRecordingQueueItem);
                    break;
            }
        }

        /// <summary>
        /// The local counterpart of UpdateCloudUploadStatus: Local becomes Uploaded and Both
        /// becomes Azure, and other statuses are left alone. A missing row makes it return without
        /// doing anything.
        /// </summary>
        public void UpdateLocalUploadStatus(RecordingFileQueueItem item)
        {
            var updatedRecordingQueueItem = GetRecordingQueueItemById(item);

            if (updatedRecordingQueueItem == null)
            {
                return;
            }

            switch (updatedRecordingQueueItem.UploadStatus)
            {
                case RecordingStorage.Local:
                    updatedRecordingQueueItem.UploadStatus = RecordingStorage.Uploaded;
                    UpdateStatus(updatedRecordingQueueItem);
                    break;

                case RecordingStorage.Both:
                    updatedRecordingQueueItem.UploadStatus = RecordingStorage.Azure;
                    UpdateStatus(updatedRecordingQueueItem);
                    break;
            }
        }

        /// <summary>
        /// Sets the caller's item to None, writes that status, and then deletes the row. The item
        /// object passed in is modified in place.
        /// </summary>
        public void UpdateDeleteToNoneStatus(RecordingFileQueueItem item)
        {
            item.UploadStatus = RecordingStorage.None;
            UpdateStatus(item);
            Dequeue(item);
        }

        /// <summary>
        /// Writes item.UploadStatus for item.Id and logs success only when exactly one row changed.
        /// A missing Id is logged as an error and not thrown.
        /// </summary>
        private void UpdateStatus(RecordingFileQueueItem item)
        {
            if (_recordingQueueDatabaseManager.IsDisposed)
            {
                throw new OperationCanceledException();
            }

            try
            {
                const string sql = "UPDATE RecordingFileQueue SET UploadStatus = @UploadStatus WHERE Id = @Id";
                using (SQLiteCommand cmd = _recordingQueueDatabaseManager.CreateCommand(sql))
                {
                    cmd.Parameters.Add("@UploadStatus", DbType.String).Value = item.UploadStatus;
                    cmd.Parameters.Add("@Id", DbType.Int64).Value = item.Id;
                    if (1 == _recordingQueueDatabaseManager.ExecuteNonQuery(cmd))
                    {
                        _logService.Info(string.Format("UpdateStatus Id={0}, UploadStatus={1} {2}", item.Id, item.UploadStatus, item.LogPath), Loggers.File);
                        return;
                    }
                }
                new LogEventBuilder(_logService).Message("Unable to update recording upload status").Property("logPath", item.LogPath).Error();
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService)
                    .Message("Cannot update RecordingFileQueue")
                    .Property("id", item.Id.ToString())
                    .Property("logPath", item.LogPath)
                    .Property("uploadStatus", item.UploadStatus.ToString())
                    .Exception(ex)
                    .Error();
            }
        }

        /// <summary>
        /// Returns the stored Path of every row, which for .c9w files is the .opus name written by
        /// Enqueue. On a query error the failure is logged and an empty sequence is returned.
        /// </summary>
        public IEnumerable<string> RecordingNames()
        {
            try
            {
                const string query = "SELECT Path FROM RecordingFileQueue";
#pragma warning disable 612
                return _recordingQueueDatabaseManager.Query<string>(query);
#pragma warning restore 612
            }
            catch (Exception ex)
            {
                new LogEventBuilder(_logService).Message("Unable to fetch recording file names").Exception(ex).Error();
            }
            
            return Enumerable.Empty<string>();
        }
    }
}
