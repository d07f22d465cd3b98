/*
 * Turns recording-stopped callback JSON into ExpectedRecordingData items, stores them in the
 * Recording_Stopped_Data table through the injected database queue manager, and later reads them
 * back to tag activity records with whether audio was expected. ProcessCallbackData only parses:
 * it yields either one error item or one item per key starting with buttonMuted, where a suffix
 * after a hyphen selects reference-specific keys. Callers persist the items with
 * AddRecordingExpectation or AddRangeRecordingExpectation. AddMetadata then finds rows by the
 * extension-less recording name, and AttachExpectingReason turns them into one reason string
 * appended to each record's Notes. Rows leave the table through deletes by Id or by file name.
 */
namespace DrameNix.Common.Compliance
{
    using DrameNix.Common.Components.ActivityRecord;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Models;
    using C9Logging.Contracts;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SQLite;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// The creator of the recording-expectation records. The record is stored to the recording expectation database,
    /// and its reason is attached to the call records that carry the recording.
    /// 
    /// The expectations are in the form of denoting an unexpected recording and denoting a 'expected' recording.
    /// </summary>
    public class ComplianceExpectedRecordingService : IComplianceExpectedRecordingService
    {
        // DO NOT CHANGE NAMING (!) -- given fixed and immutable reason codes
        private const string ButtonMutedReason = "Button_Muted_Expect_Silence";
        private const string InputDeviceMutedReason = "Input_Device_Muted_Expect_Silence";
        private const string NeighborTalkingReason = "Neighbor_Enabled_Expect_Silence";
        private const string GloballyMutedReason = "Globally_Muted_Expect_Silence";
        /// <summary>
        /// These two are the only codes reported with audio_expected=true; every silence reason
        /// below is reported with audio_expected=false.
        /// </summary>
        private const string FailureUnknown = "Recording_Failure_Unknown";
        private const string RecordingExpected = "Recording_Expect_Expected";

        /// <summary>
        /// Executes all SQL against Recording_Stopped_Data; the service keeps no data of its own
        /// between calls.
        /// </summary>
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly ILogService _logService;

        public ComplianceExpectedRecordingService(IDatabaseQueueManager databaseQueueManager, ILogService logService)
        {
            _databaseQueueManager = databaseQueueManager;
            _logService = logService;
        }

        public void AddRecordingExpectation(ExpectedRecordingData data)
        {
            AddRecordingExpectationToDb(data);
        }

        /// <summary>
        /// Inserts one item at a time with no shared transaction; the insert helper catches and
        /// logs its own failures, so one bad item does not stop the rest.
        /// </summary>
        public void AddRangeRecordingExpectation(IEnumerable<ExpectedRecordingData> metadata)
        {
            foreach (var data in metadata)
            {
                AddRecordingExpectationToDb(data);
            }
        }

        /// <summary>
        /// The argument is compared with the Filename column, which holds the extension-less name
        /// written by the parser.
        /// </summary>
        public IEnumerable<ExpectedRecordingData> GetRecordingExpectation(string c9ReferenceNumber)
        {
            return GetRecordingExpectationFromDb(c9ReferenceNumber);
        }

        /// <summary>
        /// Removes the row with that Id; the returned sequence is whatever the queue manager's
        /// Query call produces for the statement.
        /// </summary>
        public IEnumerable<ExpectedRecordingData> DeleteRecordingExpectation(int recordId)
        {
            return RemoveRecordingExpectationFromDb(recordId);
        }

        /// <summary>
        /// Deletes every row with that Filename whatever its C9Ref, since the filter does not use
        /// the reference column.
        /// </summary>
        public IEnumerable<ExpectedRecordingData> RemoveRecordingExpectationByFilename(string filename)
        {
            return RemoveRecordingExpectationByFilenameFromDb(filename);
        }

        /// <summary>
        /// Parsing only; nothing is written to the database here. The JSON must be a flat object
        /// whose values can be read as strings, otherwise DeserializeObject throws and the
        /// exception leaves this method.
        /// </summary>
        public IEnumerable<ExpectedRecordingData> ProcessCallbackData(string callbackJson)
        {
            var expectedRecordingData = new List<ExpectedRecordingData>();

            var callBackData = JsonConvert.DeserializeObject<Dictionary<string, string>>(callbackJson);
            // The JSON text null deserializes to null, and the caller then gets an empty list.
            if (callBackData == null)
            {
                _logService.Error($"Invalid callback JSON data: null");
                return expectedRecordingData;
            }

            #region Error, we outline one bad data'set'.

            // Only the presence of an error key counts, not its value, and that key check is
            // case-sensitive while the filename lookup below ignores case. The single item gets
            // HasUnknownError set, and every metric absent from nameData parses to 0 because its
            // lookup returns null.
            if (callBackData.ContainsKey("error"))
            {
                var nameData = new Dictionary<string, string>();
                nameData.Add("filename", callBackData.FirstOrDefault(s => s.Key.Equals("filename", StringComparison.InvariantCultureIgnoreCase)).Value);
                nameData.Add("error", "true");
                
                nameData.Add("buttonMuted", "false");
                nameData.Add("hasNeighborTalk", "false");
                nameData.Add("globallyMuted", "false");
                return new List<ExpectedRecordingData>() { DeserializeRecordingExpectation(nameData) };
            }

            #endregion

            #region multiple-data sets

            // Each key beginning with buttonMuted marks one data set. Example: keys buttonMuted-R1
            // and buttonMuted-R2 give two items with C9Ref R1 and R2, a lone buttonMuted key gives
            // one item with C9Ref null, and no such key yields an empty list.
            var buttonMuteAttributesWithC9Ref = callBackData?.Keys.Where(key => key.StartsWith("buttonMuted"));
            if (buttonMuteAttributesWithC9Ref != null)
            {
                foreach (var buttonMutedKeyWithOptionalC9Ref in buttonMuteAttributesWithC9Ref)
                {
                    var c9Ref = GetC9Ref(buttonMutedKeyWithOptionalC9Ref);
                    var nameData = new Dictionary<string, string>();      
       
                    // With a reference, the file name is the value under the key that starts with
                    // the reference itself, e.g. "R1": "call1.wav"; without one it comes from the
                    // filename key.
                    var filename = c9Ref == null 
                                        ? GetRecordingEntry(callBackData, "filename") 
                                        : GetRecordingEntry(callBackData, c9Ref);
                    
                    nameData.Add("filename", filename);
                    // Each metric is read as name-ref, e.g. peaklevel-R1, or by bare name when
                    // there is no reference; a missing metric becomes null here and 0 or false
                    // after conversion.
                    nameData.Add("buttonMuted", GetRecordingEntry(callBackData, "buttonMuted", c9Ref));
                    // dev is read without the reference suffix, so every data set from one
                    // callback gets the same device value.
                    nameData.Add("dev", GetRecordingEntry(callBackData, "dev"));
                    nameData.Add("globallyMuted", GetRecordingEntry(callBackData, "globallyMuted", c9Ref));
                    nameData.Add("hasNeighborTalk", GetRecordingEntry(callBackData, "hasNeighborTalk", c9Ref));
                    nameData.Add("noiseDurationRxMs", GetRecordingEntry(callBackData, "noiseDurationRxMs", c9Ref));
                    nameData.Add("noiseDurationTxMs", GetRecordingEntry(callBackData, "noiseDurationTxMs", c9Ref));
                    nameData.Add("peakNoiseLevelRx", GetRecordingEntry(callBackData, "peakNoiseLevelRx", c9Ref));
                    nameData.Add("peakNoiseLevelTx", GetRecordingEntry(callBackData, "peakNoiseLevelTx", c9Ref));
                    nameData.Add("peakSpeechLevelRx", GetRecordingEntry(callBackData, "peakSpeechLevelRx", c9Ref));
                    nameData.Add("peakSpeechLevelTx", GetRecordingEntry(callBackData, "peakSpeechLevelTx", c9Ref));
                    nameData.Add("peaklevel", GetRecordingEntry(callBackData, "peaklevel", c9Ref));
                    nameData.Add("sizeinbytes", GetRecordingEntry(callBackData, "sizeinbytes", c9Ref));
                    nameData.Add("speechDurationRxMs", GetRecordingEntry(callBackData, "speechDurationRxMs", c9Ref));
                    nameData.Add("speechDurationTxMs", GetRecordingEntry(callBackData, "speechDurationTxMs", c9Ref));
                    // Marks normal data sets so HasUnknownError converts to false.
                    nameData.Add("error", "false");

                    expectedRecordingData.Add(DeserializeRecordingExpectation(nameData, c9Ref));
                }
            }

            #endregion

            return expectedRecordingData;
        }

        /// <summary>
        /// Converts the string map into typed fields. Missing entries arrive as null, giving false
        /// for booleans and 0 for integers, while text that is not a boolean or integer makes
        /// Convert throw FormatException. Example: filename "call1.wav" gives Filename "call1" and
        /// FileExtension ".wav", which is the extension-less form AddMetadata later queries with.
        /// </summary>
        private ExpectedRecordingData DeserializeRecordingExpectation(Dictionary<string, string> expectedData, string c9Ref = null)
        {
            var filename = GetRecordingEntry(expectedData, "filename");
            return new ExpectedRecordingData()
            {
                Filename                   = Path.GetFileNameWithoutExtension(filename),
                FileExtension              = Path.GetExtension(filename),
                C9Ref                      = c9Ref, 
                ButtonMuted                = Convert.ToBoolean(GetRecordingEntry(expectedData, "buttonMuted")),
                Device                     = GetRecordingEntry(expectedData, "dev"),
                GloballyMuted              = Convert.ToBoolean(GetRecordingEntry(expectedData, "globallyMuted")),
                HasNeighborTalk            = Convert.ToBoolean(GetRecordingEntry(expectedData, "hasNeighborTalk")),
                NoiseDurationRxMs          = Convert.ToInt32(GetRecordingEntry(expectedData, "noiseDurationRxMs")),
                NoiseDurationTxMs          = Convert.ToInt32(GetRecordingEntry(expectedData, "noiseDurationTxMs")),
                PeakNoiseLevelRx           = Convert.ToInt32(GetRecordingEntry(expectedData, "peakNoiseLevelRx")),
                PeakNoiseLevelTx           = Convert.ToInt32(GetRecordingEntry(expectedData, "peakNoiseLevelTx")),
                PeakSpeechLevelRx          = Convert.ToInt32(GetRecordingEntry(expectedData, "peakSpeechLevelRx")),
                PeakSpeechLevelTx          = Convert.ToInt32(GetRecordingEntry(expectedData, "peakSpeechLevelTx")),
                PeakLevel                  = Convert.ToInt32(GetRecordingEntry(expectedData, "peaklevel")),
                SizInBytes                 = Convert.ToInt32(GetRecordingEntry(expectedData, "sizeinbytes")),
                SpeechDurationRxMs         = Convert.ToInt32(GetRecordingEntry(expectedData, "speechDurationRxMs")),
                SpeechDurationTxMs         = Convert.ToInt32(GetRecordingEntry(expectedData, "speechDurationTxMs")),
                HasUnknownError            = Convert.ToBoolean(GetRecordingEntry(expectedData, "error"))
            };
        }

        /// <summary>
        /// Looks up stored rows by the first non-empty RecordingFile among the records, minus its
        /// extension, and appends one reason string to the Notes of each record that has a
        /// RecordingFile and is a concrete ActivityRecord; other IActivityRecord implementations
        /// are left untouched. Nothing is appended when no row matches.
        /// </summary>
        public void AddMetadata(List<IActivityRecord> activityRecords)
        {
            var recordingFileFound = activityRecords.FirstOrDefault(s => !string.IsNullOrEmpty(s.RecordingFile))?.RecordingFile;
            if (string.IsNullOrEmpty(recordingFileFound))
                return;

            var filename = Path.GetFileNameWithoutExtension(recordingFileFound);
            if (filename == null)
                return;

            // all data here will have the same recording name.
            var recordingData = GetRecordingExpectationFromDb(filename).ToArray(); 
            foreach (var activityRecord in activityRecords)
            {
                if (!string.IsNullOrEmpty(activityRecord.RecordingFile))
                {
                    var mutableActivityRecord = activityRecord as ActivityRecord;
                    if (mutableActivityRecord != null)
                    {
                        if (!string.IsNullOrEmpty(mutableActivityRecord.RecordingFile) && recordingData.Any())
                        {
                            // The reason is rebuilt from the same rows for each record, so all
                            // records get the same text, and running AddMetadata again on the same
                            // records appends it a second time.
                            mutableActivityRecord.Notes += AttachExpectingReason(recordingData);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Known issue: Will not distinguish between multiple reasons for not recording at the same time (say button AND global.) -- it'll take the first occurance. Given any 
        /// failure, it will show audio_expected=true, audio_reason_code=Unknown
        /// </summary>
        private string AttachExpectingReason(IEnumerable<ExpectedRecordingData> recordingData)
        {
            // Reuses the array AddMetadata passes instead of enumerating again, since the sequence
            // is read up to three times below.
            var structureData = recordingData as ExpectedRecordingData[] ?? recordingData.ToArray();
            if (!structureData.Any())
                return string.Empty;

            // The leading comma lets the result be appended directly after existing Notes text;
            // placeholders are filled with Replace rather than string.Format.
            var recordFormat = ",audio_expected={0},audio_reason_code={1}";
            // An error flag on any row wins over everything else; all later checks look only at
            // the first row.
            if (structureData.Any(r=>r.HasUnknownError))
            {
                return recordFormat.Replace("{0}", "true").Replace("{1}", FailureUnknown);
            }

            var expectedRecordingData = structureData.FirstOrDefault();
            if (expectedRecordingData == null)
                return string.Empty;

            // Checks run in this order: button mute, global mute, neighbor talk, silent transmit
            // path, then expected. Example: a first row with ButtonMuted false and GloballyMuted
            // true gives ",audio_expected=false,audio_reason_code=Globally_Muted_Expect_Silence".
            if (expectedRecordingData.ButtonMuted)
            {
                return recordFormat.Replace("{0}", "false").Replace("{1}", ButtonMutedReason);
            }
            if (expectedRecordingData.GloballyMuted)
            {
                return recordFormat.Replace("{0}", "false").Replace("{1}", GloballyMutedReason);
            }
            if (expectedRecordingData.HasNeighborTalk)
            {
                return recordFormat.Replace("{0}", "false").Replace("{1}", NeighborTalkingReason);
            }

            // no transmitted noise or speech at all --> input device muted, silence expected
            if (expectedRecordingData.SpeechDurationTxMs is 0 
                && expectedRecordingData?.PeakNoiseLevelTx == 0 
                && expectedRecordingData.PeakSpeechLevelTx == 0
                && expectedRecordingData.NoiseDurationTxMs == 0)
            {
                return recordFormat.Replace("{0}", "false").Replace("{1}", InputDeviceMutedReason);
            }
            

            // Reached when no flag or silent transmit path explains missing audio, so audio is
            // reported as expected.
            return recordFormat.Replace("{0}", "true").Replace("{1}", RecordingExpected);
        }

        private IEnumerable<ExpectedRecordingData> GetRecordingExpectationFromDb(string filename)
        {
            // Bound through an anonymous object; returns every row stored under that
            // extension-less name, which can be several when one callback carried several data
            // sets.
            return _databaseQueueManager.Query<ExpectedRecordingData>("SELECT * FROM Recording_Stopped_Data WHERE  Filename = @Filename", new { Filename = filename});
        }


        private IEnumerable<ExpectedRecordingData> RemoveRecordingExpectationFromDb(int id)
        {
            return _databaseQueueManager.Query<ExpectedRecordingData>("DELETE FROM Recording_Stopped_Data WHERE  Id = @Id", new { Id = id});
        }


        private IEnumerable<ExpectedRecordingData> RemoveRecordingExpectationByFilenameFromDb(string filename)
        {
            return _databaseQueueManager.Query<ExpectedRecordingData>("DELETE FROM Recording_Stopped_Data WHERE  Filename = @Filename", new { Filename = filename});
        }

        /// <summary>
        /// Binds each model property to the parameter of the same-named column. A null command
        /// means nothing is inserted and nothing is logged, an affected-row count other than 1 is
        /// logged as an error, and any exception is caught and logged, so callers never see a
        /// failure.
        /// </summary>
        private void AddRecordingExpectationToDb(ExpectedRecordingData data)
        {
            try
            {
                const string sql =
                    "INSERT INTO Recording_Stopped_Data(Filename, FileExtension, C9Ref, ButtonMuted, Device, GloballyMuted, HasNeighborTalk, NoiseDurationRxMs, NoiseDurationTxMs, PeakNoiseLevelRx, PeakNoiseLevelTx, PeakSpeechLevelRx, PeakSpeechLevelTx,  PeakLevel, SizeInBytes, SpeechDurationRxMs, SpeechDurationTxMs, HasUnknownError ) " +
                    "VALUES (@Filename, @FileExtension, @C9Ref, @ButtonMuted, @Device, @GloballyMuted, @HasNeighborTalk, @NoiseDurationRxMs, @NoiseDurationTxMs, @PeakNoiseLevelRx, @PeakNoiseLevelTx, @PeakSpeechLevelRx, @PeakSpeechLevelTx, @PeakLevel, @SizeInBytes, @SpeechDurationRxMs, @SpeechDurationTxMs, @HasUnknownError)";

                var command = _databaseQueueManager.CreateCommand(sql);
                if (command != null)
                {
                    command.Parameters.Add("@Filename", DbType.String).Value = data.Filename;
                    command.Parameters.Add("@FileExtension", DbType.String).Value = data.FileExtension;
                    command.Parameters.Add("@C9Ref", DbType.String).Value = data.C9Ref;
                    command.Parameters.Add("@ButtonMuted", DbType.Boolean).Value = data.ButtonMuted;
                    command.Parameters.Add("@Device", DbType.String).Value = data.Device;
                    command.Parameters.Add("@GloballyMuted", DbType.Boolean).Value = data.GloballyMuted;
                    command.Parameters.Add("@HasNeighborTalk", DbType.Boolean).Value = data.HasNeighborTalk;
                    command.Parameters.Add("@NoiseDurationRxMs", DbType.Int32).Value = data.NoiseDurationRxMs;
                    command.Parameters.Add("@NoiseDurationTxMs", DbType.Int32).Value = data.NoiseDurationTxMs;
                    command.Parameters.Add("@PeakNoiseLevelRx", DbType.Int32).Value = data.PeakNoiseLevelRx;
                    command.Parameters.Add("@PeakNoiseLevelTx", DbType.Int32).Value = data.PeakNoiseLevelTx;
                    command.Parameters.Add("@PeakSpeechLevelRx", DbType.Int32).Value = data.PeakSpeechLevelRx;
                    command.Parameters.Add("@PeakSpeechLevelTx", DbType.Int32).Value = data.PeakSpeechLevelTx;
                    command.Parameters.Add("@PeakLevel", DbType.Int32).Value = data.PeakLevel;
                    command.Parameters.Add("@SizeInBytes", DbType.Int64).Value = data.SizInBytes;
                    command.Parameters.Add("@SpeechDurationRxMs", DbType.Int32).Value = data.SpeechDurationRxMs;
                    command.Parameters.Add("@SpeechDurationTxMs", DbType.Int32).Value = data.SpeechDurationTxMs;
                    command.Parameters.Add("@HasUnknownError", DbType.Boolean).Value = data.HasUnknownError;

                    if (1 == _databaseQueueManager.ExecuteNonQuery(command))
                    {
                        _logService.Info($"Added to Recording_Stopped_Data filename={data.Filename}");
                        return;
                    }
                    _logService.Error($"Unable to add to Recording_Stopped_Data filename={data.Filename}");
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Unable to add metadata to the Recording_Stopped_Data database for filename={data.Filename}.");
            }
        }

        /// <summary>
        /// Returns the text after the first hyphen, or null when there is none. Example:
        /// buttonMuted-R1 gives R1, buttonMuted-A-B gives A-B, and buttonMuted gives null.
        /// </summary>
        private string GetC9Ref(string keyWithPotentialC9Reg)
        {
            var index = keyWithPotentialC9Reg.IndexOf('-');
            if (index == -1)
            {
                return null;
            }
            return keyWithPotentialC9Reg.Substring(index + 1); 
        }

        /// <summary>
        /// Builds the lookup key as key or key-ref and returns the value of the first dictionary
        /// entry whose key starts with it. First throws when nothing matches, and the catch turns
        /// that, or any other failure such as a null map, into null. Because matching is by prefix,
        /// a bare key such as buttonMuted can also match buttonMuted-R1.
        /// </summary>
        private string GetRecordingEntry(Dictionary<string, string> recordingData, string key, string c9Ref = null)
        {
            try
            {
                var lookupKey = c9Ref == null ? key : key + "-" + c9Ref; 
                var mapElement = recordingData.First(s => s.Key.StartsWith(lookupKey));
                return mapElement.Value;
            }
            catch
            {
                return null;
            }
        }
    }
}
