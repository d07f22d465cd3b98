/*
 * Watches per-user activity record log files and keeps their parsed contents in memory. Monitor
 * registers a user and starts one background task that, every 100 ms, walks a copy of Records and
 * reparses a user's whole file whenever its length differs from the last seen length. DeMonitor
 * removes a user and cancels the task once none remain, and ResetFile truncates a file either
 * directly or, for monitored users, through a flag the task handles. Records is changed by caller
 * threads while the task reads it, and the task replaces each monitor's ActivityRecords with a
 * fresh list instead of editing it.
 */
using C9Automation.Models.ActivityRecord;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace C9Automation.Services.ActivityRecordMonitor
{
    public class ActivityRecordMonitorService : IActivityRecordMonitorService
    {
        /// <summary>
        /// Monitor checks for an existing entry before adding, so it adds at most one monitor per
        /// username.
        /// </summary>
        public List<IArMonitor> Records { get; set; } = new List<IArMonitor>();

        /// <summary>
        /// True while a polling task is running; it keeps StartMonitoring from launching a second
        /// loop.
        /// </summary>
        private bool _taskStarted;
        private CancellationTokenSource _taskCancellationSource;
        private const string ArFileSuffix = ".activityrecords.log";
        /// <summary>
        /// Read from the LOCALAPPDATA environment variable when the type is first used; if the
        /// variable is missing, the throw surfaces as a type initialization failure.
        /// </summary>
        private static readonly string ArFileLocation = Path.Combine(
            Environment.GetEnvironmentVariable("localappdata") ??
            throw new NullReferenceException("Local app data path could not be found"),
            "Dalmemex_Technologies", 
            "QuabeVia", 
            "calls");
        
        /// <summary>
        /// Requires the user's log file to exist. For a user already monitored it returns the
        /// existing monitor and ignores resetArs; otherwise it adds a new one and sleeps one
        /// second, which lets the 100 ms loop run several passes so the new monitor usually has its
        /// file loaded or reset on return.
        /// </summary>
        public IArMonitor Monitor(string username, bool resetArs = false)
        {
            if (!File.Exists(ArFilePath(username)))
                throw new FileNotFoundException("Can't find AR file named " + username + ArFileSuffix);

            StartMonitoring();

            if (Records.Any(s => s.Username == username))
                return Records.FirstOrDefault(s => s.Username == username);

            var record = new ArMonitor
            {
                Username = username,
                ResetArs = resetArs
            };

            Records.Add(record);
            Thread.Sleep(1000);
            return record;
        }

        /// <summary>
        /// Removing the last monitor cancels the loop and clears the started flag, so the next
        /// Monitor call starts a fresh task with a new token.
        /// </summary>
        public void DeMonitor(string username)
        {
            var record = Records.FirstOrDefault(s => s.Username == username);
            if (record != null)
                Records.Remove(record);

            if (!Records.Any())
                StopMonitoring();
        }

        /// <summary>
        /// Unmonitored users get their file emptied here. For monitored users the flag hands the
        /// job to the loop, so the file, the in-memory list and the stored size are all cleared
        /// together on its next pass.
        /// </summary>
        public void ResetFile(string username)
        {
            var record = Records.FirstOrDefault(s => s.Username == username);
            if (record == null)
            {
                if (File.Exists(ArFilePath(username)))
                    File.WriteAllText(ArFilePath(username), "");
                else
                    Console.WriteLine("Can't reset file that doesnt exist: " + username + ArFileSuffix);
            }

            else
                record.ResetArs = true;
        }

        #region private methods

        private void StopMonitoring()
        {
            // Null-conditional because this can run before any task was started, for example
            // DeMonitor on an empty list.
            _taskCancellationSource?.Cancel();
            _taskStarted = false;
        }

        private void StartMonitoring()
        {
            OnMonitoring();
            _taskStarted = true;
        }

        private static string ArFilePath(string username)
        {
            return Path.Combine(ArFileLocation, username + ArFileSuffix);
        }

        private void OnMonitoring()
        {
            // Returns without starting when a loop already runs; StartMonitoring sets the flag
            // only after this call.
            if (_taskStarted) return;

            _taskCancellationSource = new CancellationTokenSource();
            var token = _taskCancellationSource.Token;

            // Passing the token to StartNew only prevents a task that has not yet begun; the
            // running loop stops by checking the token between passes.
            Task.Factory.StartNew(() =>
            {
                while (!token.IsCancellationRequested)
                {
                    // Iterates a copy so that callers adding or removing monitors meanwhile do not
                    // break the enumeration.
                    foreach (var record in Records.ToList())
                    {
                        try
                        {
                            // Order matters: the file is emptied before the size is set to 0, so
                            // on the next pass the zero-length file matches the stored size and is
                            // not reparsed until new lines arrive.
                            if (record.ResetArs)
                            {
                                File.WriteAllText(ArFilePath(record.Username), "");
                                record.ResetArs = false;
                                record.ActivityRecords = new List<IActivityRecord>();
                                record.LastKnownFileSize = 0;
                                continue;
                            }

                            // Same path that ArFilePath builds, as long as FileName keeps the same
                            // suffix. Length is the only change signal, so a file rewritten to
                            // exactly the same length is not reparsed.
                            var fileInfo = new FileInfo(ArFileLocation + "\\" + record.FileName);
                            if (record.LastKnownFileSize == fileInfo.Length) continue;

                            // The whole file is reparsed, not only new lines; growing from 400 to
                            // 520 bytes rebuilds the list from every line.
                            record.ActivityRecords = ParseActivityRecord(record.Username);
                            record.LastKnownFileSize = fileInfo.Length;
                        }
                        catch (Exception e)
                        {
                            // The size is not updated on failure, so the previous list stays and
                            // the same file is retried on the next pass.
                            Console.WriteLine("Failed to read AR file " + record.Username + ArFileSuffix + ": " + e.Message);
                        }
                    }

                    // Polling interval; about ten passes fit into the one-second sleep in Monitor.
                    Thread.Sleep(100);
                }
            }, token);
        }
        
        /// <summary>
        /// Each line is expected as a timestamp, a '|', then comma-separated key=value parts. Keys
        /// are found with Contains on each part, so the first part holding the key text wins
        /// wherever it sits. A line lacking the '|' throws, which aborts the whole parse and,
        /// through the loop's catch, leaves the previous list in place.
        /// </summary>
        private List<IActivityRecord> ParseActivityRecord(string username)
        {
            var lines = File.ReadLines(ArFilePath(username));

            var activityRecordList = new List<IActivityRecord>();

            foreach (var line in lines)
            {
                var record = new Models.ActivityRecord.ActivityRecord();

                var tokens = line.Split('|');

                var tokensInNotes = tokens[1].Split(',').ToList();

                var typeToken = tokensInNotes.FirstOrDefault(s => s.Contains("type="));
                var sourceToken = tokensInNotes.FirstOrDefault(s => s.Contains("source="));
                var noteToken = tokensInNotes.FirstOrDefault(s => s.Contains("note="));

                // Parsed with the current culture; when parsing fails, CreationDate keeps its
                // default of DateTime.MinValue.
                if(DateTime.TryParse(tokens[0], out var creationDate))
                    record.CreationDate = creationDate;


                // Matching against the enum names ignores case; an unknown or missing type leaves
                // the enum default.
                if (typeToken != null && Enum.TryParse(GetValue(typeToken), true, out ActivityRecordType type))
                {
                    record.Type = type;
                }

                if (sourceToken != null)
                {
                    record.Source = GetValue(sourceToken);
                }

                // Note sub-fields are read only when a note= part exists; they are looked up in
                // the same comma-split list as type and source.
                if (noteToken != null)
                {
                    var crToken = tokensInNotes.FirstOrDefault(s => s.Contains("cr="));
                    var crEventToken = tokensInNotes.FirstOrDefault(s => s.Contains("crEvent="));
                    var crActiveToken = tokensInNotes.FirstOrDefault(s => s.Contains("crActive="));
                    var ifaceToken = tokensInNotes.FirstOrDefault(s => s.Contains("iface="));
                    var usersToken = tokensInNotes.FirstOrDefault(s => s.Contains("users="));
                    var fileToken = tokensInNotes.FirstOrDefault(s => s.Contains("file="));
                    var connectedNumbersToken = tokensInNotes.FirstOrDefault(s => s.Contains("connectedNumbers="));
                    var farEndContactNameToken = tokensInNotes.FirstOrDefault(s => s.Contains("farEndContactName="));
                    var myNumberToken = tokensInNotes.FirstOrDefault(s => s.Contains("myNumber="));
                    var extLineToken = tokensInNotes.FirstOrDefault(s => s.Contains("ExtLine="));
                    var usIdToken = tokensInNotes.FirstOrDefault(s => s.Contains("usID="));
                    var ucIdToken = tokensInNotes.FirstOrDefault(s => s.Contains("ucID="));
                    var vcIdToken = tokensInNotes.FirstOrDefault(s => s.Contains("vcID="));
                    var vcInstToken = tokensInNotes.FirstOrDefault(s => s.Contains("vcInst="));
                    var buttonLabelToken = tokensInNotes.FirstOrDefault(s => s.Contains("buttonLabel="));
                    var c9RefNumToken = tokensInNotes.FirstOrDefault(s => s.Contains("c9RefNum="));
                    var rOptToken = tokensInNotes.FirstOrDefault(s => s.Contains("rOpt="));
                    var verToken = tokensInNotes.FirstOrDefault(s => s.Contains("ver="));
                    var utcOffsetToken = tokensInNotes.FirstOrDefault(s => s.Contains("utcOffset="));
                    var tsToken = tokensInNotes.FirstOrDefault(s => s.Contains("ts="));
                    var tsNowToken = tokensInNotes.FirstOrDefault(s => s.Contains("tsnow="));
                    var failedAudioDeviceToken = tokensInNotes.FirstOrDefault(s => s.Contains("failedAudioDevice="));


                    if (crToken != null)
                    {
                        // Cr keeps one embedded '=': for cr=a=b the parts are cr, a and b, and the
                        // value becomes a=b after braces and commas are stripped. A cr part with
                        // no second '=' throws and fails the parse.
                        var splitted = crToken.Split('=');
                        record.Note.Cr = CleanValue(splitted[1] + '=' + splitted[2]);
                    }

                    if (crEventToken != null)
                    {
                        record.Note.CrEvent = GetValue(crEventToken);
                    }

                    if (crActiveToken != null)
                    {
                        record.Note.CrActive = GetValue(crActiveToken);
                    }

                    // A new NumberFormatInfo supplies culture-independent number symbols, so
                    // parsing does not follow the machine's locale.
                    if (ifaceToken != null && int.TryParse(GetValue(ifaceToken), NumberStyles.Integer, new NumberFormatInfo(), out var ifaceInt))
                    {
                        record.Note.IFace = ifaceInt;
                    }

                    // If no id parses, Users stays unset; see TryParseArUsers for the expected
                    // format.
                    if (usersToken != null && TryParseArUsers(GetValue(usersToken), out var arUsersCollection))
                    {
                        record.Note.Users = arUsersCollection;
                    }

                    if (fileToken != null)
                    {
                        record.Note.File = GetValue(fileToken);
                    }

                    if (connectedNumbersToken != null)
                    {
                        record.Note.ConnectedNumber = GetValue(connectedNumbersToken);
                    }

                    if (farEndContactNameToken != null)
                    {
                        record.Note.FarEndConnectedName = GetValue(farEndContactNameToken);
                    }

                    if (myNumberToken != null)
                    {
                        record.Note.MyNumber = GetValue(myNumberToken);
                    }

                    if (extLineToken != null)
                    {
                        record.Note.ExtLine = GetValue(extLineToken);
                    }

                    if (usIdToken != null)
                    {
                        record.Note.UsId = GetValue(usIdToken);
                    }

                    if (ucIdToken != null)
                    {
                        record.Note.UcId = GetValue(ucIdToken);
                    }

                    if (vcIdToken != null && int.TryParse(GetValue(vcIdToken), NumberStyles.Integer, new NumberFormatInfo(), out var vcIdInt))
                    {
                        record.Note.VcId = vcIdInt;
                    }

                    if (vcInstToken != null && int.TryParse(GetValue(vcInstToken), NumberStyles.Integer, new NumberFormatInfo(), out var vcInstInt))
                    {
                        record.Note.VcInst = vcInstInt;
                    }

                    if (buttonLabelToken != null)
                    {
                        record.Note.ButtonLabel = GetValue(buttonLabelToken);
                    }

                    if (c9RefNumToken != null)
                    {
                        record.Note.C9RefNum = GetValue(c9RefNumToken);
                    }

                    if (rOptToken != null && int.TryParse(GetValue(rOptToken), NumberStyles.Integer, new NumberFormatInfo(), out var rOptInt))
                    {
                        // Any nonzero number becomes true and 0 becomes false; rOpt=2 gives true.
                        record.Note.ROpt = Convert.ToBoolean(rOptInt);
                    }

                    if (verToken != null)
                    {
                        record.Note.Ver = GetValue(verToken);
                    }

                    // Parsed as a TimeSpan, so 02:00 gives two hours, with culture-independent
                    // format symbols.
                    if (utcOffsetToken != null && TimeSpan.TryParse(GetValue(utcOffsetToken), new NumberFormatInfo(), out var timeSpanResult))
                    {
                        record.Note.UtcOffset = timeSpanResult;
                    }

                    if (tsToken != null)
                    {
                        record.Note.Ts = GetValue(tsToken);
                    }

                    if (tsNowToken != null && int.TryParse(GetValue(tsNowToken), NumberStyles.Integer, new NumberFormatInfo(), out var tsNowInt))
                    {
                        record.Note.TsNow = tsNowInt;
                    }

                    // bool.TryParse accepts true or false in any letter case, but not 1 or 0.
                    if (failedAudioDeviceToken != null && bool.TryParse(GetValue(failedAudioDeviceToken), out var failedAudioDeviceBool))
                    {
                        record.Note.FailedAudioDevice = failedAudioDeviceBool;
                    }
                }

                // Every line yields a record; fields whose key is absent or whose value fails to
                // parse keep their defaults.
                activityRecordList.Add(record);
            }

            return activityRecordList;
        }

        /// <summary>
        /// Expects entries separated by ';', each written as name(id) with an optional * after the
        /// closing bracket. For Name(12)* the split on '(' gives Name and 12)*, the split on ')'
        /// gives 12 and *, so Id is 12 and MicOn is true; Name(12) leaves an empty tail and MicOn
        /// false. MicOn needs a part exactly equal to *. Returns true if any id parsed; entries
        /// whose id fails keep Id 0, and an entry without '(' throws.
        /// </summary>
        private bool TryParseArUsers(string usersStr, out List<ArUser> userCollection)
        {
            var parsed = false;
            userCollection = new List<ArUser>();
            var usersString = usersStr.Split(';');
            foreach (var us in usersString)
            {
                var nameAndId = us.Split('(');
                var idAndMicOn = nameAndId[1].Split(')');
                if (int.TryParse(idAndMicOn[0], out var idInt))
                    parsed = true;
                var arUser = new ArUser
                {
                    Id = idInt,
                    LastName = nameAndId[0],
                    MicOn = idAndMicOn.Contains("*")
                };
                userCollection.Add(arUser);
            }

            return parsed;
        }

        /// <summary>
        /// Removes commas and curly braces
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string CleanValue(string value)
        {
            string regPattern = @"[,{}]";
            string replaceWith = "";
            var rgx = new Regex(regPattern);
            return rgx.Replace(value, replaceWith);
        }

        /// <summary>
        /// Strips commas and braces, then returns the text between the first and second '=';
        /// crEvent=start} becomes start, and a value containing '=' is cut at it. A part without
        /// '=' throws when index 1 is read.
        /// </summary>
        private string GetValue(string value)
        {
            value = CleanValue(value);
            var splittedNotes = value.Split('=');

            return !splittedNotes.Any() ? null : splittedNotes[1];
        }
        #endregion

    }
}
