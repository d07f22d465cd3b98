/*
 * Records and reads recording metadata rows in a SQLite table through IDatabaseQueueManager,
 * treating rows that share a UcId and Ts as one group. AddToRecordingMetadata parses a note into
 * key/value pairs and inserts one row when the note qualifies. The read methods find rows by File
 * prefix, and GetCallRecord turns those groups into a call record. Deleting by file name removes
 * whole groups, while the id overload deletes exact rows. Most methods log failures and return an
 * empty sequence, a partly filled record or 0, but GetMetatadataByFile has no handler and lets
 * errors reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using JetBrains.Annotations;
using Dapper;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.ActivityRecord
{
    [UsedImplicitly]
    public class RecordingMetadataService : IRecordingMetadataService
    {
        private readonly ILogService _logService;
        private readonly IDatabaseQueueManager _databaseQueueManager;

        public RecordingMetadataService(ILogService logService,
            IDatabaseQueueManager databaseQueueManager)
        {
            _logService = logService;
            _databaseQueueManager = databaseQueueManager;
        }

        #region Implementation of IRecordingMetadataService
        
        /// <summary>
        /// Writes nothing when the note lacks rOpt or has rOpt "0". When the note has no cr key,
        /// the start check is skipped and a row is written for any type. Missing keys leave their
        /// variables null, and they are passed to the command as null. A zero row count is logged,
        /// and any exception from parsing onward is logged with the note and swallowed.
        /// </summary>
        public void AddToRecordingMetadata(CallRecordType crType, string arType, string notes, string userName, string arSource)
        {
            try
            {
                var ars = CallRecordHelper.ParseRawArs(notes);
                if (!ars.TryGetValue("rOpt", out var rOpt) || rOpt == "0")
                    return;
                if (ars.TryGetValue("cr", out var cr))
                    if (crType == CallRecordType.Shoutdown || crType == CallRecordType.LargeHoot)
                        if (cr == "start")
                            return; // only the end of a Shoutdown or LargeHoot block will create a metadata entry.
                ars.TryGetValue("file", out var file);
                ars.TryGetValue("crevent", out var crEvent);
                ars.TryGetValue("tsnow", out var tsNow);
                ars.TryGetValue("ucID", out var ucId);
                ars.TryGetValue("ts", out var ts);

                var queryStr =
                    "INSERT INTO RecordingMetadata(File, Cr, CrEvent, UcId, Ts, CrType, ArType, TsNow, Notes, User, ArSource)" +
                    "VALUES (@file, @cr, @crEvent, @ucId, @ts, @crType, @arType, @tsNow, @notes, @user, @arSource)";
                // The command is disposed when the try block exits, including when an exception
                // jumps to the catch.
                using var cmd = _databaseQueueManager.CreateCommand(queryStr);
                cmd.Parameters.Add("@file", DbType.String).Value = file;
                cmd.Parameters.Add("@cr", DbType.String).Value = cr;
                cmd.Parameters.Add("@crEvent", DbType.String).Value = crEvent;
                cmd.Parameters.Add("@ucId", DbType.String).Value = ucId;
                cmd.Parameters.Add("@ts", DbType.String).Value = ts;
                cmd.Parameters.Add("@crType", DbType.String).Value = crType;
                cmd.Parameters.Add("@arType", DbType.String).Value = arType;
                cmd.Parameters.Add("@tsNow", DbType.String).Value = tsNow;
                cmd.Parameters.Add("@notes", DbType.String).Value = notes;
                cmd.Parameters.Add("@user", DbType.String).Value = userName;
                cmd.Parameters.Add("@arSource", DbType.String).Value = arSource;
                if (_databaseQueueManager.ExecuteNonQuery(cmd) == 0)
                    _logService.Error($"Unable to insert db=sqlite, table=RecordingMetadata. ucid={ucId},source={ts},note={{{notes}}}");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"Unable to insert db=sqlite, note={{{notes}}}");
            }
        }

        /// <summary>
        /// Returns every stored row. On an exception it logs the error and returns an empty
        /// sequence instead.
        /// </summary>
        public IEnumerable<RecordingMetadata> GetAllMetadata()
        {
            try
            {
                var queryStr = "SELECT * FROM RecordingMetadata";
                return _databaseQueueManager.Query<RecordingMetadata>(queryStr);
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"Unable to query db=sqlite table=RecordingMetadata");
            }

            return Enumerable.Empty<RecordingMetadata>();
        }

        /// <summary>
        /// Builds one call record for the file from the UcId/Ts groups whose File starts with the
        /// base name. Returns null when nothing matches, and returns the partly filled record if
        /// reading fails.
        /// </summary>
        public ICallRecord GetCallRecord(string fileName)
        {
            // Created before the try, so the error path still returns a record that holds the file
            // name.
            var callRecord = new CallRecord { RecordingFile = fileName };
            try
            {
                var metadata = GetMetatadataByFile(fileName);
                if (!metadata.Any())
                    return null;

                // The call record keeps no notes: it takes the keys of the file's groups, the last
                // group's last.
                foreach (var md in metadata)
                {
                    callRecord.UcId = md.UcId;
                    callRecord.Ts = md.Ts;
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"Unable to read table=RecordingMetadata, db=sqlite, File={fileName}");
            }

            return callRecord;
        }

        /// <summary>
        /// Strips the folder and extension, then matches rows whose File starts with what is left:
        /// "C:\rec\call42.wav" gives "call42", which matches "call42.wav" or "call42b.mp3". GROUP
        /// BY returns one row per UcId and Ts pair rather than every match. There is no try/catch
        /// here.
        /// </summary>
        public IList<RecordingMetadata> GetMetatadataByFile(string fileName)
        {
            var file = Path.GetFileNameWithoutExtension(fileName);
            var query = @"SELECT * FROM RecordingMetadata WHERE File LIKE @file||'%' GROUP BY UcId, Ts";

            return _databaseQueueManager.Query<RecordingMetadata>(query, new { file }).ToList();
        }

        /// <summary>
        /// Returns the rows of one UcId and Ts group in Id order. On failure it logs and returns an
        /// empty sequence.
        /// </summary>
        private IEnumerable<RecordingMetadata> GetMetaData(string ucId, string ts)
        {
            try
            {
                var queryStr = "SELECT * FROM RecordingMetadata WHERE UcId=@ucId and Ts=@ts order by Id";
                return _databaseQueueManager.Query<RecordingMetadata>(queryStr, new { ucId, ts });
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to read table=Universal_Activity_Records, db=sqlite");
            }

            return Enumerable.Empty<RecordingMetadata>();
        }

        /// <summary>
        /// The subquery finds rows whose File starts with the base name and joins them to every row
        /// with the same Ts and UcId, so the whole group goes, including rows with another File.
        /// Example: rows 1 (call42.wav) and 2 (other.wav) share a UcId and Ts, and deleting
        /// call42.wav removes both. Returns the deleted count, or 0 after a logged failure.
        /// </summary>
        public int DeleteMetadata(string fileName)
        {
            try
            {
                var file = Path.GetFileNameWithoutExtension(fileName);
                var queryStr = @"DELETE FROM RecordingMetadata WHERE id IN (SELECT r2.Id FROM RecordingMetadata r1 JOIN RecordingMetadata r2 ON r1.Ts = r2.Ts AND r1.UcId = r2.UcId WHERE r1.File LIKE @file||'%')";
                using var cmd = _databaseQueueManager.CreateCommand(queryStr);
                cmd.Parameters.Add("@File", DbType.String).Value = file;
                return _databaseQueueManager.ExecuteNonQuery(cmd);
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"Unable to delete db=sqlite table=RecordingMetadata file={fileName}");
            }

            return 0;
        }
        
        #endregion

        public int DeleteMetadata(IEnumerable<long> ids)
        {
            var result = 0;
            if (ids == null)
                return result;

            var queryStr = "";
            var idsStr = "";
            try
            {
                using var cmd = _databaseQueueManager.CreateCommand(queryStr);
                var paramKey = "@Param";
                var queryText = new System.Text.StringBuilder();
                var idsTextBuilder = new System.Text.StringBuilder();
                var counter = 1;
                foreach (var id in ids)
                {
                    var p = paramKey + counter;
                    cmd.Parameters.Add(p, DbType.String).Value = id;
                    queryText.Append(p);
                    queryText.Append(", ");

                    idsTextBuilder.Append(id);
                    idsTextBuilder.Append(", ");
                    counter++;
                }

                var query = queryText.ToString();
                if (string.IsNullOrEmpty(query))
                    return result;
                // Drops the trailing separator left by the loop: "@Param1, @Param2, " becomes
                // "@Param1, @Param2".
                query = query.Remove(query.Length - 2);
                idsStr = idsTextBuilder.ToString().Remove(idsTextBuilder.Length - 2); //strip the ", "

                queryStr = $"DELETE FROM RecordingMetadata WHERE id IN ({query})";
                // The command was created with empty text and gets its real statement only here,
                // once every id has its parameter.
                cmd.CommandText = queryStr;
                result = _databaseQueueManager.ExecuteNonQuery(cmd);
                return result;
            }
            catch (Exception ex)
            {
                // idsStr is filled only after the loop, so it is still empty in this message if
                // the failure came earlier.
                _logService.Error(ex, $"Unable to delete db=sqlite table=RecordingMetadata id=\"{idsStr}\"");
            }

            return result;
        }
    }
}
