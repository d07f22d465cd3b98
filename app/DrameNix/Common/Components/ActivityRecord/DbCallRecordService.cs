/*
 * Keeps call records in the SQLite table Call_Records, using the injected IDatabaseQueueManager to
 * create commands, run non-queries and map query rows to CallRecord. Every public method catches
 * any exception, logs it through ILogService, and returns false, null or an empty list instead of
 * throwing, so callers learn of failure only from those values. Writes bind values as named
 * parameters, while GetCallRecordsForUpload puts enum names straight into its SQL text. Together,
 * the ReadyForUpload flag, the UploadSource name and the FailedUploadAttempts counter decide which
 * rows the upload query returns and in what order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using C9Logging.Contracts;
using System.Data.SQLite;
using System.IO;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.ActivityRecord
{
    public class DbCallRecordService : IDbCallRecordService, IDisposable
    {
        private readonly ILogService _logService;
        private readonly IDatabaseQueueManager _databaseQueueManager;

        public DbCallRecordService(ILogService logService, IDatabaseQueueManager databaseQueueManger)
        {
            _logService = logService;
            _databaseQueueManager = databaseQueueManger;
        }

        /// <summary>
        /// Inserts one row and returns true only when the insert reports an affected row; a zero
        /// count is logged and gives false, as does any exception.
        /// </summary>
        public bool AddCallRecord(string c9RefNum, string ucId, string ts, bool readyForUpload, string recordingFile, UploadSource uploadSource,
            RecordingStorage recordingStorage)
        {
            try
            {
                var sql = "INSERT INTO Call_Records(C9RefNum, UcId, Ts, ReadyForUpload, RecordingFile, UploadSource, RecordingStorage) VALUES(@C9RefNum, @UcId, @Ts, @ReadyForUpload, @RecordingFile, @UploadSource, @RecordingStorage)";

                using (SQLiteCommand command = _databaseQueueManager.CreateCommand(sql))
                {
                    command.Parameters.Add("@C9RefNum", DbType.String).Value = c9RefNum;
                    command.Parameters.Add("@UcId", DbType.String).Value = ucId;
                    command.Parameters.Add("@Ts", DbType.String).Value = ts;
                    command.Parameters.Add("@ReadyForUpload", DbType.Boolean).Value = readyForUpload;
                    command.Parameters.Add("@RecordingFile", DbType.String).Value = recordingFile;
                    command.Parameters.Add("@UploadSource", DbType.String).Value = uploadSource;
                    command.Parameters.Add("@RecordingStorage", DbType.String).Value = recordingStorage;

                    var rawRowsUpdated = _databaseQueueManager.ExecuteNonQuery(command);

                    if (rawRowsUpdated == 0)
                    {
                        _logService.Error(
                            $"Unable to insert to db=sqlite, table=Call_Records,c9RefNum={c9RefNum},ucid={{{ucId}}},Ts={{{ts}}}");
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                _logService.Error(e,
                    $"Unable to insert to db=sqlite, table=Call_Records,c9RefNum={c9RefNum},ucid={{{ucId}}},Ts={{{ts}}}");
            }
            return false;
        }

        public bool UpdateCallRecord(int id, bool? readyForUpload = null, string recordingFile = null, UploadSource? uploadSource = null)
        {
            try
            {
                var columnsToUpdate = new List<string>();

                if (readyForUpload != null)
                {
                    columnsToUpdate.Add("ReadyForUpload = @ReadyForUpload");
                }

                if (recordingFile != null)
                {
                    columnsToUpdate.Add("RecordingFile = @RecordingFile");
                }

                if (uploadSource != null)
                {
                    columnsToUpdate.Add("UploadSource = @UploadSource");
                }

                var sql = @"UPDATE Call_Records SET " + string.Join(",", columnsToUpdate) + " WHERE Id = @Id";

                using (SQLiteCommand command = _databaseQueueManager.CreateCommand(sql))
                {
                    command.Parameters.Add("@Id", DbType.Int64).Value = id;

                    // Parameters are added under the same null checks as the SET fragments above,
                    // so each placeholder in the SQL gets a value; a change to one list must be
                    // mirrored in the other.
                    if (readyForUpload != null)
                    {
                        command.Parameters.Add("@ReadyForUpload", DbType.Boolean).Value = readyForUpload;
                    }

                    if (recordingFile != null)
                    {
                        command.Parameters.Add("@RecordingFile", DbType.String).Value = recordingFile;
                    }

                    if (uploadSource != null)
                    {
                        // Stored as the enum member name, the same text GetCallRecordsForUpload
                        // compares against.
                        command.Parameters.Add("@UploadSource", DbType.String).Value = uploadSource.ToString();
                    }

                    // True when at least one row with this Id changed; false for an unknown Id or
                    // after an exception.
                    return _databaseQueueManager.ExecuteNonQuery(command) > 0;
                }
            }
            catch (Exception e)
            {
                _logService.Error(e,
                    $"Unable to update Call_Records. id {id}, readyForUpload {readyForUpload}, recordingFile {recordingFile}, db=sqlite");
            }
            return false;
        }

        /// <summary>
        /// Targets rows by the UcId and Ts pair rather than by Id; every row sharing that pair is
        /// updated, and true means at least one matched.
        /// </summary>
        public bool UpdateCallRecord(string ucId, string ts, bool readyForUpload)
        {
            try
            {
                var sql = @"UPDATE Call_Records SET ReadyForUpload = @ReadyForUpload WHERE UcId = @UcId AND Ts = @Ts";

                using (SQLiteCommand command = _databaseQueueManager.CreateCommand(sql))
                {
                    command.Parameters.Add("@UcId", DbType.String).Value = ucId;
                    command.Parameters.Add("@Ts", DbType.String).Value = ts;

                    command.Parameters.Add("@ReadyForUpload", DbType.Boolean).Value = readyForUpload;

                    return _databaseQueueManager.ExecuteNonQuery(command) > 0;
                }
            }
            catch (Exception e)
            {
                _logService.Error(e,
                    $"Unable to update Call_Records. UcId {ucId}, Ts {ts}, readyForUpload {readyForUpload}, db=sqlite");
            }

            return false;
        }

        /// <summary>
        /// Selects rows marked ReadyForUpload for one family of upload sources, ordered by
        /// FailedUploadAttempts ascending so the records that failed least come first. Example:
        /// isRecorded false yields "SELECT * FROM Call_Records WHERE UploadSource='CallRecord' AND
        /// ReadyForUpload=TRUE order by FailedUploadAttempts".
        /// </summary>
        public IEnumerable<ICallRecord> GetCallRecordsForUpload(bool isRecorded)
        {
            try
            {
                string uploadSource;
                if (isRecorded)
                {
                    // The parentheses keep the OR grouped; without them the following AND would
                    // bind only to the ForceRecording test, and Recording rows not yet ready would
                    // also be returned.
                    uploadSource = $"(UploadSource='{UploadSource.Recording.ToString()}' OR UploadSource='{UploadSource.ForceRecording.ToString()}')";
                }
                else
                {
                    uploadSource = $"UploadSource='{UploadSource.CallRecord.ToString()}'";
                }

                var sql = "SELECT * FROM Call_Records WHERE " + uploadSource + " AND ReadyForUpload=TRUE order by FailedUploadAttempts";

                return _databaseQueueManager.Query<CallRecord>(sql);
            }
            catch (Exception exception)
            {
                _logService.Error(exception, $"Unable to read table=Call_Records, db=sqlite");
            }

            return new List<CallRecord>();
        }

        /// <summary>
        /// Rows not yet marked ready for upload, across every C9RefNum.
        /// </summary>
        public IEnumerable<ICallRecord> GetIncompleteCallRecords()
        {
            try
            {
                var sql = "SELECT * FROM Call_Records WHERE ReadyForUpload=FALSE";

                return _databaseQueueManager.Query<CallRecord>(sql);
            }
            catch (Exception exception)
            {
                _logService.Error(exception, $"Unable to read table=Call_Records, db=sqlite");
            }

            return new List<CallRecord>();
        }

        public IEnumerable<ICallRecord> GetIncompleteCallRecords(string c9Ref)
        {
            try
            {
                var sql = "SELECT * FROM Call_Records WHERE C9RefNum=@c9Ref AND ReadyForUpload=FALSE";

                // The anonymous object carries the value under the name c9Ref, matching the @c9Ref
                // placeholder.
                return _databaseQueueManager.Query<CallRecord>(sql, new { c9Ref });
            }
            catch (Exception exception)
            {
                _logService.Error(exception, $"Unable to read table=Call_Records, db=sqlite");
            }

            return new List<CallRecord>();
        }

        /// <summary>
        /// No filter is applied: every row is returned, ready or not.
        /// </summary>
        public IEnumerable<ICallRecord> GetAllPendingCallRecords()
        {
            try
            {
                var sql = "SELECT * FROM Call_Records";

                return _databaseQueueManager.Query<CallRecord>(sql);
            }
            catch (Exception exception)
            {
                _logService.Error(exception, $"Unable to read table=Call_Records, db=sqlite");
            }

            return new List<CallRecord>();
        }

        /// <summary>
        /// Deletes by Id and returns nothing; a zero affected-row count, such as for an Id already
        /// deleted, is only logged, and exceptions are logged and swallowed.
        /// </summary>
        public void DeleteCallRecord(int id)
        {
            try
            {
                var sql = $"DELETE FROM Call_Records WHERE Id=@Id";

                using (SQLiteCommand command = _databaseQueueManager.CreateCommand(sql))
                {
                    command.Parameters.Add("@Id", DbType.Int64).Value = id;
                    int rawRowsUpdated = _databaseQueueManager.ExecuteNonQuery(command);

                    if (rawRowsUpdated == 0)
                    {
                        _logService.Error($"Unable to delete table=Call_Records, db=sqlite, id={id}.");
                    }
                }
            }
            catch (Exception exception)
            {
                _logService.Error(exception, $"Unable to delete table=Call_Records, db=sqlite, id={id}.");
            }
        }

        /// <summary>
        /// Adds one to FailedUploadAttempts, the column GetCallRecordsForUpload sorts by, so each
        /// failure moves a record later in that list. The affected-row count is not checked, so an
        /// unknown Id changes nothing and logs nothing.
        /// </summary>
        public void IncrementFailedAttempts(int id)
        {
            try
            {
                var sql = $"UPDATE Call_Records SET FailedUploadAttempts=FailedUploadAttempts+1 WHERE Id=@Id";

                using (SQLiteCommand command = _databaseQueueManager.CreateCommand(sql))
                {
                    command.Parameters.Add("@Id", DbType.Int64).Value = id;
                    _databaseQueueManager.ExecuteNonQuery(command);
                }

            }
            catch (Exception exception)
            {
                _logService.Error(exception, $"Unable to increment failed attempts table=Call_Records, db=sqlite, id={id}.");
            }
        }

        /// <summary>
        /// Returns the first row matching both UcId and Ts, or null when none matches or the query
        /// throws.
        /// </summary>
        public ICallRecord TryGetCallRecord(string ucId, string ts)
        {
            try
            {
                var sql = "SELECT * FROM Call_Records WHERE UcId=@ucId AND Ts=@ts";

                return _databaseQueueManager.Query<CallRecord>(sql, new { ucId, ts }).FirstOrDefault();
            }
            catch (Exception exception)
            {
                _logService.Error(exception, $"Unable to read table=Call_Records, db=sqlite");
            }

            return null;
        }

        /// <summary>
        /// Matches by name prefix after stripping the directory and extension. Example:
        /// C:\rec\abc123.wav becomes abc123 and the pattern abc123%, which matches RecordingFile
        /// values such as abc123.mp3 or abc123_2.wav. Any % or _ in the name also acts as a LIKE
        /// wildcard, and SQLite's LIKE ignores ASCII case by default.
        /// </summary>
        public IEnumerable<ICallRecord> TryGetCallRecordsForRecording(string fileName)
        {
            try
            {
                var recordingFileName = Path.GetFileNameWithoutExtension(fileName);
                var sql = "SELECT * FROM Call_Records WHERE RecordingFile LIKE @file||'%'";

                return _databaseQueueManager.Query<CallRecord>(sql, new { file = recordingFileName });
            }
            catch (Exception exception)
            {
                _logService.Error(exception, $"Unable to read table=Call_Records, db=sqlite");
            }

            // On failure the result is an empty list, not null, so callers can enumerate it
            // without a null check.
            return new List<ICallRecord>();
        }

        /// <summary>
        /// Nothing to release: the class holds no disposable state of its own.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
