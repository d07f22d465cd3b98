/*
 * Stores and reads activity records in SQLite through the injected queue manager, using three
 * tables: Activity_Records_V2, Universal_Activity_Records and the older Activity_Records. The
 * write paths parse the raw note text into key/value pairs, drop "start" events for some call
 * types, and insert one row. The V2 path also tells the reconciliation service whether a record
 * for a recording file was stored. Some methods work as pairs on shared columns:
 * SetActivityRecordMatched removes rows from GetAllUnMatchedActivityRecords, and
 * UpdateActivityRecordTimeStamp hides a row from GetLatestActivityRecords for two minutes. Every
 * public method catches its own exceptions, logs them and returns an empty, null, zero or false
 * result instead of throwing.
 */
using Dapper;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway.Models;
using DrameNix.Common.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Data.Common;
using Newtonsoft.Json;
using DrariRia.Dto;
using RecordingStorage = DrameNix.Common.Models.RecordingStorage;

namespace DrameNix.Common.Components.ActivityRecord
{
    public class DbActivityRecordService : IDbActivityRecordService, IDisposable
    {
        private readonly ILogService _logService;
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly ICallRecordReconciliationService _callRecordReconciliationService;
        /// <summary>
        /// Maps a C9RefNum to the last recording file name reconciled for it, so that repeated
        /// inserts for the same file raise only one Argenerated event. It lives only as long as
        /// this instance and grows by one entry for each new reference seen.
        /// </summary>
        private readonly Dictionary<string, string> _recordingTracker = new Dictionary<string, string>();

        /// <summary>
        /// The tracker starts empty, so a new instance reconciles the first file it sees for every
        /// reference again.
        /// </summary>
        public DbActivityRecordService(ILogService logService, IDatabaseQueueManager databaseQueueManger, ICallRecordReconciliationService callRecordReconciliationService)
        {
            _logService = logService;
            _databaseQueueManager = databaseQueueManger;
            _callRecordReconciliationService = callRecordReconciliationService;
        }

        public void AddV2(string user, string arType, string notes, RecordingStorage recordingStorage, string c9RefNum)
        {
            // This non-empty placeholder means an exception thrown before the note is parsed still
            // reaches the catch block with a name, so ArGenerationFailed is raised even then.
            var recordingFileName = "failedToInitialiseFilename";
            try
            {
                var noteDictionary = CallRecordHelper.ParseArNote(notes);

                // All three keys ucID, ts and cr must be present. If any is missing, the record is
                // logged and dropped with no insert and no reconciliation.
                if (!noteDictionary.TryGetValue("ucID", out var ucId) || !noteDictionary.TryGetValue("ts", out var ts)
                    || !noteDictionary.TryGetValue("cr", out var cr))
                {
                    _logService.Error($"Activity Record is missing required data and will not be " +
                                      $"processed. type={arType},note={{{notes}}},recordingStorage={{{recordingStorage}}}");

                    return;
                }

                // Start events of crSPK and crHOOT calls are dropped without a log entry. Only
                // later events of those calls are stored.
                if ((arType == "crSPK" || arType == "crHOOT") &&
                    cr == "start")
                {
                    return;
                }

                // This replaces the placeholder with whatever TryGetValue yields for "file". The
                // empty-name checks below then decide whether reconciliation runs.
                noteDictionary.TryGetValue("file", out recordingFileName);
                
                // TimeStamp is set by SQLite's CURRENT_TIMESTAMP and is not taken from the caller.
                // GetAllUnMatchedActivityRecords later orders rows by this column.
                var sqlQuery = @"INSERT INTO Activity_Records_V2(User, ArType, Notes, UcId, Ts, RecordingStorage, C9RefNum, TimeStamp) VALUES(@User, @ArType, @Notes, @UcId, @Ts, @RecordingStorage, @C9RefNum, CURRENT_TIMESTAMP)";
                using (var cmd = _databaseQueueManager.CreateCommand(sqlQuery))
                {
                    cmd.Parameters.Add("@User", DbType.String).Value = user;
                    cmd.Parameters.Add("@ArType", DbType.String).Value = arType;
                    cmd.Parameters.Add("@Notes", DbType.String).Value = notes;
                    cmd.Parameters.Add("@RecordingStorage", DbType.String).Value = recordingStorage;
                    cmd.Parameters.Add("@C9RefNum", DbType.String).Value = c9RefNum;
                    cmd.Parameters.Add("@UcId", DbType.String).Value = ucId;
                    cmd.Parameters.Add("@Ts", DbType.String).Value = ts;
                    var numOfInserts = _databaseQueueManager.ExecuteNonQuery(cmd);
                    // Reconciliation runs only for a stored row that names a file. For ref R1:
                    // first file a.wav is added and reconciled, a second a.wav does nothing, and
                    // b.wav overwrites the entry and reconciles again.
                    if (numOfInserts > 0 && !string.IsNullOrEmpty(recordingFileName))
                    {
                        if (_recordingTracker.ContainsKey(c9RefNum))
                        {
                            if (_recordingTracker[c9RefNum] != recordingFileName)
                            {
                                _recordingTracker[c9RefNum] = recordingFileName;
                                _callRecordReconciliationService.Reconcile(
                                    Event.Argenerated,
                                    $"event={Event.Argenerated}, trigger={nameof(DbActivityRecordService)}, args\"arType={arType}, recordingFileName={recordingFileName}\"",
                                    recordingFileName);
                            }
                        }
                        else
                        {
                            _recordingTracker.Add(c9RefNum, recordingFileName);
                            _callRecordReconciliationService.Reconcile(
                                Event.Argenerated,
                                $"event={Event.Argenerated}, trigger={nameof(DbActivityRecordService)}, args\"arType={arType}, recordingFileName={recordingFileName}\"",
                                recordingFileName);
                        }
                    }
                    // Zero affected rows counts as a failed insert. The failure is reported to
                    // reconciliation only when a file name is known, and it is always logged.
                    if (numOfInserts == 0)
                    {
                        if (!string.IsNullOrEmpty(recordingFileName))
                        {
                            _callRecordReconciliationService.Reconcile(Event.ArGenerationFailed,
                                $"event={Event.ArGenerationFailed}, trigger={nameof(DbActivityRecordService)}, args\"arType={arType}, recordingFileName={recordingFileName}\"",
                                recordingFileName);
                        }
                        _logService.Error($"Unable to insert to db=sqlite, table=Activity_Records_V2,type={arType},note={{{notes}}},recordingStorage={{{recordingStorage}}}");
                    }
                }
            }
            catch (Exception e)
            {
                // This is reached for parse errors, command errors and reconciliation errors
                // alike, so a failure inside the success-path Reconcile call is also reported as
                // ArGenerationFailed.
                if (!string.IsNullOrEmpty(recordingFileName))
                {
                    _callRecordReconciliationService.Reconcile(Event.ArGenerationFailed,
                        $"event={Event.ArGenerationFailed}, trigger={nameof(DbActivityRecordService)}, args\"arType={arType}, recordingFileName={recordingFileName}\" exceptionMessage={e.Message}",
                        recordingFileName);
                }
                _logService.Error(e, $"Unable to insert to db=sqlite, table=Activity_Records_V2,type={arType},note={{{notes}}},recordingStorage={{{recordingStorage}}}");
            }
        }

        /// <summary>
        /// Builds the column list from the parsed note keys at run time, so the same call can fill
        /// different subsets of Universal_Activity_Records columns.
        /// </summary>
        public void AddToUar(CallRecordType crType, string user, string arType, string arSource, string notes, IEnumerable<FarEndUserBase> endUsers,
            string connectionId, string buttonName, int buttonGroupId, IActivityRecordNotes metadataNotes = null)
        {
            try
            {
                // The parse combines the raw note text with the optional metadata notes into a
                // single dictionary.
                var noteDictionary = CallRecordHelper.ParseRawArs(notes, metadataNotes);

                // Start events of Shoutdown and LargeHoot calls are dropped. DeleteShoutDownStarts
                // removes Shoutdown start rows that were stored anyway.
                if ((crType == CallRecordType.Shoutdown || crType == CallRecordType.LargeHoot)
                    && noteDictionary.ContainsKey("cr")
                    && noteDictionary["cr"] == "start")
                {
                    return;
                }

                // only chose the columns that we want to store from the dictionary
                foreach (var key in noteDictionary.Keys.ToList())
                {
                    // Keys are matched against the known column names without regard to case.
                    // Removing non-matching keys means only real column names are spliced into the
                    // SQL text below. ToList snapshots the keys so the dictionary can be changed
                    // inside the loop.
                    if (!_databaseQueueManager.UniversalActivityRecordsColumns.Any(s => string.Equals(s, key, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        noteDictionary.Remove(key);
                    }
                }

                // construct insert statement
                var insertBuilder = new StringBuilder();
                var paramString = new StringBuilder();
                insertBuilder.Append("INSERT INTO Universal_Activity_Records(crType, arType, arSource, buttonName, " +
                                     "groupId, connectionId, ");
                // For keys {ucID, file} the SQL becomes "INSERT INTO
                // Universal_Activity_Records(crType, arType, arSource, buttonName, groupId,
                // connectionId, ucID, file, FarEndUsers) VALUES (@crType, ..., @connectionId,
                // @ucID, @file, @FarEndUsers)".
                foreach (var key in noteDictionary.Keys)
                {
                    insertBuilder.Append(key + ", ");
                    paramString.Append("@" + key + ", ");
                }

                // FarEndUsers is always appended last, so every key before it can safely end with
                // ", ".
                insertBuilder.Append("FarEndUsers");
                paramString.Append("@FarEndUsers");

                insertBuilder.Append(") VALUES (@crType, @arType, @arSource, @buttonName, @groupId, @connectionId, ")
                    .Append(paramString)
                    .Append(")");

                // Far-end users are stored as a single JSON text column. A null sequence
                // serialises to the text "null".
                var endUserJson = JsonConvert.SerializeObject(endUsers);

                using (var cmd = _databaseQueueManager.CreateCommand(insertBuilder.ToString()))
                {
                    cmd.Parameters.Add("@crType", DbType.String).Value = crType;
                    cmd.Parameters.Add("@arType", DbType.String).Value = arType;
                    cmd.Parameters.Add("@arSource", DbType.String).Value = arSource;
                    cmd.Parameters.Add("@buttonName", DbType.String).Value = buttonName;
                    cmd.Parameters.Add("@buttonName", DbType.String).Value = buttonName;
                    cmd.Parameters.Add("@groupId", DbType.String).Value = buttonGroupId;
                    cmd.Parameters.Add("@connectionId", DbType.String).Value = connectionId;
                    cmd.Parameters.Add("@FarEndUsers", DbType.String).Value = endUserJson;

                    // Each note value is bound by the same "@"+key name used in the SQL, so the
                    // order in which keys are enumerated does not matter.
                    foreach (var key in noteDictionary.Keys)
                    {
                        cmd.Parameters.Add("@" + key, DbType.String).Value = noteDictionary[key];
                    }

                    // An insert that affects zero rows is only logged; the caller is not told.
                    if (_databaseQueueManager.ExecuteNonQuery(cmd) == 0)
                    {
                        _logService.Error("Unable to insert db=sqlite, table=Universal_Activity_Records. type=" + arType + ",source=" +
                                           arSource + ",note={" + notes + "}");
                    }
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to insert db=sqlite, table=Universal_Activity_Records. type=" + arType + ",source=" +
                                    arSource + ",note={" + notes + "}");
            }
        }

        public UniversalActivityRecord GetUarByFile(string fileName)
        {
            // The stored File value must start with fileName; LIKE's '%' after it matches any
            // suffix. SQLite's LIKE ignores case for ASCII letters.
            const string sqlStmt = "SELECT * FROM Universal_Activity_Records WHERE File LIKE @fileName||'%'";

            try
            {
                // Returns the first matching row, or null when nothing matches.
                return _databaseQueueManager.Query<UniversalActivityRecord>(sqlStmt, new { fileName }).FirstOrDefault();
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to read table=Universal_Activity_Records, db=sqlite, File=" + fileName);
            }

            return null;
        }

        /// <summary>
        /// Returns every row of every call that has at least one row with a file name, and not only
        /// the rows that carry the file.
        /// </summary>
        public IEnumerable<UniversalActivityRecord> GetUarsWithFileName()
        {
            // GROUP BY UcId, Ts yields one representative row per call. That row only supplies the
            // key used to fetch the call's full row set.
            const string sqlStmt = "SELECT * FROM Universal_Activity_Records WHERE NOT (File IS NULL OR File == '') GROUP BY UcId, Ts";
            var result = new List<UniversalActivityRecord>();

            try
            {
                var resultSet = _databaseQueueManager.Query<UniversalActivityRecord>(sqlStmt, null);
                foreach (var uar in resultSet)
                {
                    // GetUAR catches its own errors, so one failing call adds nothing to the
                    // result without stopping the loop.
                    result.AddRange(GetUAR(uar.UcId, uar.Ts));
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to read table=Universal_Activity_Records, db=sqlite");
            }

            // Rows from all calls are merged into one sequence ordered by TsNow, not grouped by
            // call.
            return result.OrderBy(x => x.TsNow);
        }

        /// <summary>
        /// Works like GetUarsWithFileName but limits the calls to those with a row whose File
        /// starts with fileName.
        /// </summary>
        public IEnumerable<UniversalActivityRecord> GetUarsByFile(string fileName)
        {
            const string sqlStmt = "SELECT * FROM Universal_Activity_Records WHERE File LIKE @fileName||'%' GROUP BY UcId, Ts";
            var result = new List<UniversalActivityRecord>();

            try
            {
                var resultSet = _databaseQueueManager.Query<UniversalActivityRecord>(sqlStmt, new { fileName });

                foreach (var uar in resultSet)
                {
                    result.AddRange(GetUAR(uar.UcId, uar.Ts));
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to read table=Universal_Activity_Records, db=sqlite, File=" + fileName);
            }

            return result.OrderBy(x => x.TsNow);
        }

        public IEnumerable<UniversalActivityRecord> GetAllUars()
        {
            var selectSql = "SELECT * FROM Universal_Activity_Records";

            try
            {
                var resultSet = _databaseQueueManager.Query<UniversalActivityRecord>(selectSql, null);

                return resultSet;
            }
            catch (Exception e1)
            {
                _logService.Error(e1, "Unable to read table=Universal_Activity_Records, db=sqlite");
            }
            return Enumerable.Empty<UniversalActivityRecord>();
        }

        /// <summary>
        /// Returns all rows for a call, keyed by the UcId and Ts pair, in insertion (Id) order.
        /// GetUarsWithFileName and GetUarsByFile use it to expand each call.
        /// </summary>
        public IEnumerable<UniversalActivityRecord> GetUAR(string ucId, string ts)
        {
            const string selectSql = "SELECT * FROM Universal_Activity_Records WHERE UcId=@ucId and Ts=@ts order by Id";

            try
            {
                return _databaseQueueManager.Query<UniversalActivityRecord>(selectSql, new { ucId, ts });
            }
            catch (Exception e1)
            {
                _logService.Error(e1, "Unable to read table=Universal_Activity_Records, db=sqlite");
            }
            return Enumerable.Empty<UniversalActivityRecord>();
        }
        
        public int DeleteShoutDownStarts()
        {
            // Removes Shoutdown start rows whose CrEvent is 'NA'. Returns the count removed, or 0
            // on failure, so a failure looks the same as finding nothing.
            const string deleteStatement = @"DELETE FROM Universal_Activity_Records
                                        WHERE CrEvent = 'NA' AND Cr = 'start'
                                        AND CrType = 'Shoutdown'";

            try
            {
                return _databaseQueueManager.ExecuteNonQuery(deleteStatement);
            }
            catch (Exception e1)
            {
                _logService.Error(e1, "Unable to delete Universal_Activity_Records Shoutdown Start records");
            }

            return 0;
        }

        /// <summary>
        /// Returns true whenever both statements run without throwing, even if no row was deleted.
        /// </summary>
        public bool DeleteUar(string ucId, string ts)
        {
            try
            {
                var deleteStatement = @"DELETE FROM Universal_Activity_Records WHERE UcId=@UcId and Ts=@Ts";

                using (var cmd = _databaseQueueManager.CreateCommand(deleteStatement))
                {
                    cmd.Parameters.Add("@UcId", DbType.String).Value = ucId;
                    cmd.Parameters.Add("@Ts", DbType.String).Value = ts;
                    _databaseQueueManager.ExecuteNonQuery(cmd);
                }

                // The second delete matches rows whose UcId and Ts joined together equal the ucId
                // argument. A row with UcId "abc" and Ts "123" is removed when ucId is "abc123",
                // which lets a caller pass a combined key.
                deleteStatement = @"DELETE FROM Universal_Activity_Records WHERE (UcId || '' || Ts) = @UcId";
                using (var cmd = _databaseQueueManager.CreateCommand(deleteStatement))
                {
                    cmd.Parameters.Add("@UcId", DbType.String).Value = ucId;
                    _databaseQueueManager.ExecuteNonQuery(cmd);
                }

                return true;
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to delete rows table=Universal_Activity_Records, db=sqlite, UcId=" + ucId + ".");
            }

            return false;
        }

        /// <summary>
        /// Deletes by primary key in a single statement. Returns the number of rows removed, and 0
        /// for null input, empty input or an error.
        /// </summary>
        public int DeleteUar(IEnumerable<long> ids)
        {
            var nRowsDeleted = 0;
            if (ids == null)
                return nRowsDeleted;

            var deleteStatement = "";
            var logStmtIds = "";
            try
            {
                // The command is created with empty text; the real SQL is set once the parameter
                // list is known.
                using (var cmd = _databaseQueueManager.CreateCommand(deleteStatement))
                {
                    var paramName = "@Param";
                    var paramBuilder = new StringBuilder();
                    var logIdBuilder = new StringBuilder();
                    var index = 1;
                    // Each id gets its own numbered parameter. For ids {5, 9} this gives "@Param1,
                    // @Param2, " and the log text "5, 9, ". The sequence is enumerated only once.
                    foreach (var id in ids)
                    {
                        var temp = paramName + index;
                        cmd.Parameters.Add(temp, DbType.String).Value = id;
                        paramBuilder.Append(temp);
                        paramBuilder.Append(", ");
                        logIdBuilder.Append(id);
                        logIdBuilder.Append(", ");
                        index++;
                    }
                    var param = paramBuilder.ToString();

                    // An empty id sequence returns here before any SQL runs.
                    if (string.IsNullOrEmpty(param))
                        return nRowsDeleted;

                    // Both strings are trimmed of their trailing ", " before use, giving "...
                    // WHERE Id IN (@Param1, @Param2)".
                    param = param.Remove(param.Length - 2);
                    logStmtIds = logIdBuilder.ToString().Remove(logIdBuilder.Length-2);
                    deleteStatement = @"DELETE FROM Universal_Activity_Records WHERE Id IN (" + param + ")";
                    cmd.CommandText = deleteStatement;

                    nRowsDeleted = _databaseQueueManager.ExecuteNonQuery(cmd);

                    return nRowsDeleted;
                }
            }
            catch (Exception e)
            {
                // logStmtIds is still empty if the failure happens before the ids are joined.
                _logService.Error(e, "Unable to delete rows table=Universal_Activity_Records, db=sqlite, UcId=\"" + logStmtIds + "\"");
            }

            return nRowsDeleted;
        }

        /// <summary>
        /// Gets all the regular Activity Records of the given user pertaining
        /// to a particular Call Record determined by the UcId and Ts.
        /// </summary>
        public IEnumerable<IActivityRecord> GetAllArForCallRecord(string ucId, string ts, string user)
        {
            try
            {
                // All three values must match exactly, so records of other users on the same call
                // are left out.
                const string sqlCmd = "SELECT * FROM Activity_Records_V2 WHERE UcId=@UcId AND Ts=@Ts AND User=@User";
                return _databaseQueueManager.Query<ActivityRecord>(sqlCmd, new { UcId = ucId, Ts = ts, User = user });
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to read db=sqlite, table=Activity_Records_V2.");
            }

            return Enumerable.Empty<ActivityRecord>();
        }
        
        public IEnumerable<IActivityRecord> GetAllArForButton(string c9Ref)
        {
            try
            {
                // C9RefNum is the same key AddV2 uses for its recording tracker, so this returns
                // every V2 record stored for that reference.
                const string sqlCmd = "SELECT * FROM Activity_Records_V2 WHERE C9RefNum=@C9Ref";
                return _databaseQueueManager.Query<ActivityRecord>(sqlCmd, new { C9Ref = c9Ref });
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to read db=sqlite, table=Activity_Records_V2.");
            }

            return Enumerable.Empty<ActivityRecord>();
        }

        /// <summary>
        /// Deleting for a call that has no V2 rows affects zero rows and is logged as an error.
        /// </summary>
        public void DeleteActivityRecordsForCallRecord(string ucId, string ts)
        {
            try
            {
                var sqlCmd = @"DELETE FROM Activity_Records_V2 WHERE UcId=@UcId AND Ts=@Ts";
                using (var cmd = _databaseQueueManager.CreateCommand(sqlCmd))
                {
                    cmd.Parameters.Add("@UcId", DbType.String).Value = ucId;
                    cmd.Parameters.Add("@Ts", DbType.String).Value = ts;
                    if (_databaseQueueManager.ExecuteNonQuery(cmd) == 0)
                    {
                        _logService.Error("Unable to delete table=Activity_Records_V2, db=sqlite, ucid=" + ucId + ", ts=" + ts + ".");
                    }
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to delete table=Activity_Records_V2, db=sqlite, ucid=" + ucId + ", ts=" + ts + ".");
            }
        }

        public IEnumerable<ActivityRecordEntity> GetLatestActivityRecords(int limit = 20)
        {
            try
            {
                // Reads the older Activity_Records table, newest Id first, at most limit rows (20
                // by default). A row whose Timestamp is in the future is skipped;
                // UpdateActivityRecordTimeStamp sets such timestamps.
                const string sqlCmd = "SELECT * FROM Activity_Records WHERE Timestamp IS NULL OR Timestamp <= datetime('now') ORDER BY Id DESC LIMIT @limit";
                return _databaseQueueManager.Query<ActivityRecordEntity>(sqlCmd, new
                {
                    limit
                });
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to read db=sqlite, table=Activity_Records.");
            }

            return Enumerable.Empty<ActivityRecordEntity>();
        }

        public IEnumerable<IActivityRecord> GetAllUnMatchedActivityRecords()
        {
            try
            {
                // Unmatched V2 records come back oldest first by their insert time.
                // SetActivityRecordMatched removes a row from this result.
                const string sqlCmd = "SELECT * FROM Activity_Records_V2 WHERE MatchedWithCR = FALSE ORDER BY Timestamp ASC";
                return _databaseQueueManager.Query<ActivityRecord>(sqlCmd, null);
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to read db=sqlite, table=Activity_Records_V2.");
            }

            return Enumerable.Empty<ActivityRecord>();
        }

        /// <summary>
        /// This is the counterpart of GetAllUnMatchedActivityRecords. After this update the row
        /// stops appearing there. A missing Id changes nothing and is not reported.
        /// </summary>
        public void SetActivityRecordMatched(int id)
        {
            try
            {
                const string sqlCmd = @"UPDATE Activity_Records_V2 SET MatchedWithCR = TRUE WHERE Id = @Id";
                
                using (var cmd = _databaseQueueManager.CreateCommand(sqlCmd))
                {
                    cmd.Parameters.Add("@Id", DbType.Int64).Value = id;
                    _databaseQueueManager.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception e)
            {
                // Only the exception message is logged here, not the full exception.
                _logService.Error("Cannot take from Activity_Records_V2 Message=\"" + e.Message + "\"");
            }
        }

        /// <summary>
        /// Moves the row's timestamp two minutes ahead of now, so GetLatestActivityRecords skips it
        /// until then. Both queries use SQLite's datetime('now'), which is UTC, so they compare on
        /// the same clock.
        /// </summary>
        public void UpdateActivityRecordTimeStamp(int id)
        {
            try
            {
                const string sqlCmd = @"UPDATE Activity_Records SET TimeStamp = datetime('now','+2 minutes') WHERE Id = @Id";
                
                using (var cmd = _databaseQueueManager.CreateCommand(sqlCmd))
                {
                    cmd.Parameters.Add("@Id", DbType.Int64).Value = id;
                    _databaseQueueManager.ExecuteNonQuery(cmd);
                }
            }
            catch (Exception e)
            {
                _logService.Error("Cannot take from Activity_Records Message=\"" + e.Message + "\"");
            }
        }

        /// <summary>
        /// Counts rows in the older Activity_Records table only, not in the V2 table. Returns 0
        /// both when the user has none and on error.
        /// </summary>
        public long GetCount(string user)
        {
            try
            {
                const string sqlCmd = "SELECT COUNT(1) FROM Activity_Records WHERE User=@User";
                using (var cmd = _databaseQueueManager.CreateCommand(sqlCmd))
                {
                    cmd.Parameters.Add("@User", DbType.String).Value = user;
                    return _databaseQueueManager.ExecuteScalar<long>(cmd);
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "Unable to read db=sqlite, table=Activity_Records.");
            }

            return 0;
        }

        /// <summary>
        /// Returns true only when a row was actually removed. A missing Id is logged as an error
        /// and returns false.
        /// </summary>
        public bool Delete(int id)
        {
            try
            {
                const string sqlCmd = "DELETE FROM Activity_Records WHERE Id=@Id";

                using (var cmd = _databaseQueueManager.CreateCommand(sqlCmd))
                {
                    cmd.Parameters.Add("@Id", DbType.Int64).Value = id;

                    var rowsAffected = _databaseQueueManager.ExecuteNonQuery(cmd);

                    if (rowsAffected == 0)
                    {
                        _logService.Error($"Unable to delete table=Activity_Records, db=sqlite, id={id}.");
                    }

                    return rowsAffected > 0;
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Unable to delete table=Activity_Records, db=sqlite, id={id}.");
            }

            return false;
        }

        /// <summary>
        /// The class holds no resources of its own to release; its dependencies are injected and
        /// left to their owner.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
