/*
 * Keeps a queue of recording files as rows of the SQLite table RecordingFileQueue, reached through
 * IRecordingQueueDatabaseManager. Enqueue reads a file's times, and for non-.c9w files its bytes,
 * inserts a row and deletes the source file once the row exists. A consumer calls TryPeek for the
 * oldest due row of a storage target. UpdateCloudUploadStatus and UpdateLocalUploadStatus then
 * narrow its UploadStatus as each target finishes until it reaches Uploaded, and
 * GetUploadedEntries with UpdateDeleteToNoneStatus clear finished rows. The Timestamp column
 * doubles as a schedule, since a row is due only when Timestamp <= now, and most methods throw
 * OperationCanceledException once the database is disposed but log and swallow database errors.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.VoiceRecording
{
    public class BlockingFileCollection : IBlockingFileCollection
    {
        private const int FileHandlerWaitTimeout = 1500;
        private readonly ILogService _logService;
        private readonly IRecordingQueueDatabaseManager _db;
        private readonly ISystemIOService _io;
        private readonly IRecordingLocationService _recordingLocationService;

        public BlockingFileCollection(ILogService logService, IRecordingQueueDatabaseManager db, ISystemIOService systemIoService, IRecordingLocationService recordingLocationService)
        {
            _logService = logService;
            _db = db;
            _io = systemIoService;
            _recordingLocationService = recordingLocationService;
        }

        /// <summary>
        /// Throws once the database is disposed. A missing file or null bytes only logs a warning
        /// and returns with no row written.
        /// </summary>
        public void Enqueue(RecordingFileQueueItem item)
        {
            if (_db.IsDisposed)
            {
                throw new OperationCanceledException();
            }

            // INSERT OR IGNORE makes SQLite skip a row that breaks a table constraint and report
            // zero rows changed, so the source file is then left on disk.
            const string sql = @"INSERT OR IGNORE INTO RecordingFileQueue (Path, UploadStatus, FileBytes, MediaDurationMilliseconds, FileCreationTimeUtc, LastFileWriteTime, TransmittedSpeechDuration, ReceivedSpeechDuration) VALUES (@path, @uploadStatus, @filebytes, @duration, @creationtime, @lastwritetime, @transmittedSpeechDuration, @receivedSpeechDuration)";
            // The check is case-sensitive, so a name ending in ".C9W" takes the non-.c9w branch
            // and has its bytes read from disk.
            var isC9W = item.Path.EndsWith(".c9w");
            
            if (!_io.FileExists(item.Path))
            {
                _logService.Warn("Unable to read recording info " + item.LogPath);
                return;
            }

            // For .c9w files only the two times are read and FileBytes is left as the caller set
            // it, so such an item is queued only if the caller already filled FileBytes.
            if (isC9W)
            {
                // This call sits outside the try below, so an IO error reading the times of a .c9w
                // file propagates to the caller of Enqueue.
                ReadC9WFileRecordingInfo(item);
            }
            else
            {
                // ReadRecordingInfo swallows IO errors, so a failed read leaves FileBytes null and
                // the check below stops the insert.
                ReadRecordingInfo(item);
            }

            if (item.FileBytes == null)
            {
                _logService.Warn("FileBytes NULL " + item.LogPath);
                return;
            }

            _logService.Info($"{item.LogPath} file length={item.FileBytes.Length}", Loggers.Diagnostics);

            try
            {
                // The stored path of a .c9w file gets the .opus extension, e.g. "rec/a.c9w" is
                // stored as "rec/a.opus", while the file deleted afterwards is still the original
                // item.Path.
                var pathToConvert = isC9W ? _io.PathChangeExtension(item.Path, ".opus") : item.Path;
                using (var cmd = _db.CreateCommand(sql))
                {
                    cmd.Parameters.AddWithValue("@path", pathToConvert);
                    // TryPeek and GetUploadedEntries compare this column with the enum member
                    // names as text, such as 'Both', so the status must be stored as its name.
                    cmd.Parameters.Add("@uploadStatus", DbType.String).Value = item.UploadStatus;
                    cmd.Parameters.AddWithValue("@fileBytes", item.FileBytes);
                    cmd.Parameters.AddWithValue("@duration", item.MediaDurationMilliseconds);
                    cmd.Parameters.AddWithValue("@creationtime", item.FileCreationTimeUtc);
                    cmd.Parameters.AddWithValue("@lastwritetime", item.LastFileWriteTime);
                    cmd.Parameters.AddWithValue("@transmittedSpeechDuration", item.TransmittedSpeechDuration);
                    cmd.Parameters.AddWithValue("@receivedSpeechDuration", item.ReceivedSpeechDuration);

                    var rowsAffected = _db.ExecuteNonQuery(cmd);
                    // One row means the bytes are now held in the database; zero means the insert
                    // was ignored and the file is kept.
                    if (rowsAffected > 0)
                    {
                        // The source is deleted only after a successful insert, through the
                        // recording location's IO strategy, so a failed or ignored insert leaves
                        // the file in place.
                        _recordingLocationService.GetIoStrategy().TryDelete(item.Path);
                        _logService.Info("Sqlite Enqueue finished and deleted " + item.Path, Loggers.Diagnostics);
                    }

                    // Logging FileExists after the delete shows whether the deletion took effect.
                    _logService.Info($"RowsAffected={rowsAffected} FileExists={_io.FileExists(item.Path)} {item.LogPath}", Loggers.Diagnostics);
                }
            }
            catch (Exception ex)
            {
                _logService.Error($"Cannot add to RecordingFileQueue {item.LogPath} FileExists={_io.FileExists(item.Path)} UploadStatus={item.UploadStatus} Message=\"{ex.Message}\"");
            }
        }

        /// <summary>
        /// Reads creation time, last write time and the whole file content. Any exception is logged
        /// and stops the remaining reads, so if ReadAllBytes fails the times are set but FileBytes
        /// stays null.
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
                _logService.Error(ex, "Could not read media file duration and info. " + item.LogPath);
            }
        }

        private void ReadC9WFileRecordingInfo(RecordingFileQueueItem item)
        {
            item.FileCreationTimeUtc = _io.FileCreationTimeUtc(item.Path);
            item.LastFileWriteTime = _io.FileGetLastWriteTime(item.Path);
        }

        /// <summary>
        /// Reschedules a row by moving its TimeStamp; errors are logged and swallowed.
        /// </summary>
        public void UpdateQueueTimeStamp(long id, int delayInSeconds = 0)
        {
            if (_db.IsDisposed)
            {
                throw new OperationCanceledException();
            }

            try
            {
                // Zero makes the row due at once; 30 gives datetime('now','+30 seconds'), so
                // TryPeek skips the row for 30 seconds. delayInSeconds is an int, so only digits
                // and a sign reach the SQL text.
                var timestampValue = delayInSeconds == 0 ? "CURRENT_TIMESTAMP" : $"datetime('now','+{delayInSeconds} seconds')";
                var sql = $"UPDATE RecordingFileQueue SET TimeStamp = {timestampValue} WHERE Id = @Id";
                using (var cmd = _db.CreateCommand(sql))
                {
                    cmd.Parameters.Add("@Id", DbType.Int64).Value = id;
                    _db.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception ex)
            {
                _logService.Error("Cannot take from RecordingFileQueue Message=\"" + ex.Message + "\"");
            }
        }

        /// <summary>
        /// Returns the oldest due row without removing it. The token is checked only on entry, and
        /// a query or update error logs and returns false with item null.
        /// </summary>
        public bool TryPeek(out RecordingFileQueueItem item, CancellationToken token, RecordingStorage recordingStorage)
        {
            if (_db.IsDisposed || token.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }

            var sql = @"SELECT * FROM RecordingFileQueue WHERE Timestamp <= datetime('now')";
            // C9Cloud matches rows marked C9Cloud or Both, Local matches Local or Both, and any
            // other value adds no status filter.
            switch (recordingStorage)
            {
                case RecordingStorage.C9Cloud:
                    // The interpolated values are enum member names, not caller text.
                    sql += $" AND (UploadStatus == '{RecordingStorage.C9Cloud}' OR UploadStatus == '{RecordingStorage.Both}')";
                    break;
                case RecordingStorage.Local:
                    sql += $" AND (UploadStatus == '{RecordingStorage.Local}' OR UploadStatus == '{RecordingStorage.Both}')";
                    break;
                default:
                    break;
            }

            sql += " ORDER BY Timestamp LIMIT 1";

            try
            {
                var unprocessed = _db.Query<RecordingFileQueueItem>(sql).FirstOrDefault();
                if (unprocessed != null)
                {
                    item = unprocessed;

                    // Stamping the row with the current time puts it behind older due rows in the
                    // ORDER BY, so one item that keeps failing does not stay first. If this update
                    // throws, the catch still leads to item = null and false.
                    var updateSql = "UPDATE RecordingFileQueue SET TimeStamp = CURRENT_TIMESTAMP WHERE Id = @Id";
                    using (var cmd = _db.CreateCommand(updateSql))
                    {
                        cmd.Parameters.Add("@Id", DbType.Int64).Value = unprocessed.Id;
                        _db.ExecuteNonQuery(cmd);
                        _logService.Debug("TryTake " + item.Path.ToFileName());
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.Error("Cannot take from RecordingFileQueue. Message=\"" + ex.Message + "\"");
            }

            item = null;
            return false;
        }

        /// <summary>
        /// Lists rows whose status is Uploaded or None, meaning no target is still pending. The
        /// token is checked only on entry, and on a caught error an empty sequence is returned.
        /// </summary>
        public IEnumerable<RecordingFileQueueItem> GetUploadedEntries(CancellationToken token)
        {
            if (_db.IsDisposed || token.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }

            var sql = $"SELECT * FROM RecordingFileQueue WHERE UploadStatus == '{RecordingStorage.Uploaded}' OR UploadStatus == '{RecordingStorage.None}'";
            try
            {
                return _db.Query<RecordingFileQueueItem>(sql);
            }
            catch (Exception ex)
            {
                _logService.Error("Cannot take from RecordingFileQueue. Message=\"" + ex.Message + "\"");
            }

            return Enumerable.Empty<RecordingFileQueueItem>();
        }
        /// <summary>
        /// Matches the ToFileName value as a substring anywhere in Path via LIKE '%value%', so
        /// "a.opus" also matches "xa.opus"; any '%' or '_' in the value acts as a LIKE wildcard.
        /// Errors give false, and there is no disposed check.
        /// </summary>
        public bool IsExists(string fileName)
        {
            var isPresent = false;
            try
            {
                var fileNameConverted = fileName.ToFileName();
                var fileCount = _db.Query<int>("SELECT COUNT(Id) FROM RecordingFileQueue WHERE Path LIKE '%'||@fileNameConverted||'%'", new {fileNameConverted});
                isPresent = fileCount.FirstOrDefault() > 0;
            }
            catch (Exception ex)
            {
                _logService.Error("Cannot get COUNT of RecordingFileQueue where FileName="+fileName.ToFileName()+" Message=\"" + ex.Message + "\"");
            }

            return isPresent;
        }

        /// <summary>
        /// Reloads the row by item.Id only, returning the stored state or null when the row is gone
        /// or the query fails.
        /// </summary>
        public RecordingFileQueueItem GetRecordingQueueItemById(RecordingFileQueueItem item)
        {
            RecordingFileQueueItem queueItem = null;
            try
            {
                queueItem = _db.Query<RecordingFileQueueItem>("SELECT * FROM RecordingFileQueue WHERE Id = @Id", new { item.Id }).FirstOrDefault();
            }
            catch (Exception ex)
            {
                _logService.Error("Cannot get RecordingQueueItem of RecordingFileQueue where FileName=" + item.Path.ToFileName() + " Message=\"" + ex.Message + "\"");
            }

            return queueItem;
        }
        /// <summary>
        /// Deletes the row by Id and logs an error when no row was removed; its only caller here is
        /// UpdateDeleteToNoneStatus.
        /// </summary>
        private void Dequeue(RecordingFileQueueItem item)
        {
            if (_db.IsDisposed)
            {
                throw new OperationCanceledException();
            }

            try
            {
                var sql = "DELETE FROM RecordingFileQueue WHERE Id=@Id";
                using (var cmd = _db.CreateCommand(sql))
                {
                    cmd.Parameters.Add("@Id", DbType.Int64).Value = item.Id;
                    if (_db.ExecuteNonQuery(cmd) == 1)
                    {
                        _logService.Info("Dequeue " + item.LogPath, Loggers.Diagnostics);
                        return;
                    }
                }

                
                _logService.Error("Unable to delete from RecordingFileQueue " + item.LogPath);
            }
            catch (Exception ex)
            {
                _logService.Error("Cannot delete from RecordingFileQueue " + item.LogPath + " Message=\"" + ex.Message + "\"");
            }
        }

        /// <summary>
        /// Returns 0 on a caught error, which cannot be told apart from an empty queue.
        /// </summary>
        public int Count()
        {
            if (_db.IsDisposed)
            {
                throw new OperationCanceledException();
            }

            try
            {
                var fileCount = _db.Query<int>("SELECT COUNT(Id) FROM RecordingFileQueue");
                return fileCount.FirstOrDefault();
            }
            catch (Exception ex)
            {
                _logService.Error("Cannot get COUNT of RecordingFileQueue Message=\"" + ex.Message + "\"");
            }

            return 0;
        }

        /// <summary>
        /// Records that the cloud target is done, working from the stored status rather than the
        /// caller's copy: C9Cloud becomes Uploaded and Both becomes Local, leaving the local target
        /// pending. A missing row or any other status changes nothing.
        /// </summary>
        public void UpdateCloudUploadStatus(RecordingFileQueueItem item)
        {
            var recordingQueueItem = GetRecordingQueueItemById(item);
            if (recordingQueueItem == null)
                return;
            
            switch (recordingQueueItem.UploadStatus)
            {
                case RecordingStorage.C9Cloud:
                    recordingQueueItem.UploadStatus = RecordingStorage.Uploaded;
                    UpdateStatus(recordingQueueItem);
                    break;
                case RecordingStorage.Both:
                    recordingQueueItem.UploadStatus = RecordingStorage.Local;
                    UpdateStatus(recordingQueueItem);
                    break;
            }
        }
        /// <summary>
        /// Mirror of the cloud case: Both becomes C9Cloud and Local becomes Uploaded. If the local
        /// step runs first on a Both row and the cloud step after it, the row ends as Uploaded.
        /// </summary>
        public void UpdateLocalUploadStatus(RecordingFileQueueItem item)
        {
            var recordingQueueItem = GetRecordingQueueItemById(item);
            if (recordingQueueItem == null)
                return;
            
            switch (recordingQueueItem.UploadStatus)
            {
                case RecordingStorage.Both:
                    recordingQueueItem.UploadStatus = RecordingStorage.C9Cloud;
                    UpdateStatus(recordingQueueItem);
                    break;
                case RecordingStorage.Local:
                    recordingQueueItem.UploadStatus = RecordingStorage.Uploaded;
                    UpdateStatus(recordingQueueItem);
                    break;
            }
        }

        /// <summary>
        /// Sets the caller's item to None, writes that status and then deletes the row, so the
        /// status write is visible only until the delete runs.
        /// </summary>
        public void UpdateDeleteToNoneStatus(RecordingFileQueueItem item)
        {
            item.UploadStatus = RecordingStorage.None;
            UpdateStatus(item);
            Dequeue(item);
        }

        /// <summary>
        /// Expects exactly one changed row; zero means the Id no longer exists and is logged as an
        /// error.
        /// </summary>
        private void UpdateStatus(RecordingFileQueueItem item)
        {
            if (_db.IsDisposed)
            {
                throw new OperationCanceledException();
            }

            try
            {
                var sql = "UPDATE RecordingFileQueue SET UploadStatus = @UploadStatus WHERE Id = @Id";
                using (var cmd = _db.CreateCommand(sql))
                {
                    cmd.Parameters.Add("@UploadStatus", DbType.String).Value = item.UploadStatus;
                    cmd.Parameters.Add("@Id", DbType.Int64).Value = item.Id;
                    
                    if (_db.ExecuteNonQuery(cmd) == 1)
                    {
                        _logService.Info($"UpdateStatus Id={item.Id}, UploadStatus={item.UploadStatus} {item.LogPath}",
                            Loggers.Diagnostics);
                        return;
                    }
                    _logService.Error("Unable to update recording upload status " + item.LogPath);
                }
            }
            catch (Exception ex)
            {
                _logService.Error($"Cannot update RecordingFileQueue Id=\"{item.Id}\" {item.LogPath} UploadStatus={item.UploadStatus} Message=\"{ex.Message}\"");
            }
        }

        /// <summary>
        /// Returns the stored Path values, so .c9w recordings appear with their .opus path; a
        /// caught error gives an empty sequence.
        /// </summary>
        public IEnumerable<string> RecordingNames()
        {
            try
            {
                return _db.Query<string>("SELECT Path FROM RecordingFileQueue");
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to fetch recording file names. " + e.Message);
            }

            return Enumerable.Empty<string>();
        }
    }
}
