/*
 * Packages the application's local data folder, a second folder under local application data and
 * recent Windows event logs into a zip, checksums it and posts it to a configured upload URI.
 * Separately, it prunes old files from the log folder. Upload drives the sequence: it writes a
 * file listing into the data root, builds the zip (whose staging copy picks that listing up),
 * hashes the zip with MD5 and sends it as multipart form data. The constructor starts one prune at
 * once and a timer that repeats it every two days. Most steps log their failures and report them
 * as a false or empty result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using C9Logging.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using Environment = System.Environment;
using Timer = System.Timers.Timer;

namespace DrameNix.Common.Components.LogUpload
{
    public class LogUploadService : ILogUploadService
    {
        /// <summary>
        /// Interval in milliseconds: 172,800,000 ms = 172,800 s = 48 hours, i.e. two days.
        /// </summary>
        private const double TWO_DAY_TIMER = 172800000;

        // ReSharper disable InconsistentNaming
        private const string RECORDING_DIR = "recording";

        private const string LOG_DIR = "log";
        private const string OTHER_DIR = "other";
        private const string AR_DIR = "calls";
        private const string FILE_LISTING = "fileListing.txt";
        private readonly IActivityRecordStringService _activityRecordStringService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IConnectionProvider _connectionProvider;
        /// <summary>
        /// Maps subfolders of the data root to the heading written above their contents in the file
        /// listing. Only these four are listed, while every subfolder is copied into the zip.
        /// </summary>
        private readonly IDictionary<string, string> _folders =
            new Dictionary<string, string>
            {
                {RECORDING_DIR, "RECORDING FILES"},
                {LOG_DIR, "LOG FILES"},
                {OTHER_DIR, "INI FILES"},
                {AR_DIR, "HIGH PRI CMD FILES"}
            };

        private readonly ISystemService _system;

        private readonly Timer _timer = new Timer(TWO_DAY_TIMER);
        private readonly string _rootFolder;
        private readonly string _squirrelRootFolder;
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public LogUploadService(ILogService logService, IActivityRecordStringService activityRecordStringService, IConnectionProvider connectionProvider, IUserPreferenceCacheService userPreferenceCacheService, IApplicationSettingsCacheService applicationSettingsCacheService, IUserInfoCacheService userInfoCacheService, ISystemService system)
        {
            _logService = logService;
            _activityRecordStringService = activityRecordStringService;
            _connectionProvider = connectionProvider;
            _userPreferenceCacheService = userPreferenceCacheService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _userInfoCacheService = userInfoCacheService;
            _system = system;

            // Both roots end with a backslash, which CreateAndCopy relies on when it swaps the
            // root prefix for the staging path.
            _rootFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                @"Dalmemex_Technologies\QuabeVia\");
            _squirrelRootFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                @"SquirrelTemp\");

            // One prune runs right away on a thread-pool task so construction isn't held up, then
            // the timer repeats it each interval. The null event args are never read by OnElapsed.
            Task.Factory.StartNew(() => OnElapsed(this, null));
            _timer.Elapsed += OnElapsed;
            _timer.Start();
        }

        /// <summary>
        /// Runs synchronously and blocks until the post finishes or times out. Returns true only if
        /// the listing, the zip and the upload all succeed.
        /// </summary>
        public bool Upload(string description)
        {
            var userName = _userInfoCacheService.Value.UserName;

            // Must come before GenerateZipFile: the listing is written into the data root, and
            // only files present there when the copy runs end up in the zip.
            if (!GenerateFileListings())
            {
                _logService.Error(description + ": Failed to generate file listings");
                return false;
            }

            var filename = GenerateZipFile(userName);
            if (string.IsNullOrEmpty(filename))
            {
                _logService.Error(description + ": Failed to generate zip file");
                return false;
            }
            string fileMd5;
            // Reads the whole zip into memory, hashes it and formats the result as 32 lowercase
            // hex digits, which are sent as the checksum query value.
            using (var md5Hash = MD5.Create())
            {
                fileMd5 = BitConverter.ToString(md5Hash.ComputeHash(File.ReadAllBytes(filename)))
                    .Replace("-", "").ToLower();
            }

            // Descriptions beginning with "Diagnostic" (case-sensitive) get 180 seconds, and all
            // others get 60.
            var timeout = description.StartsWith("Diagnostic")
                ? TimeSpan.FromSeconds(180) // allow extra time for diagnostic zip
                : TimeSpan.FromSeconds(60);
            // .Result blocks this thread until the async upload completes. Errors during the post
            // are caught inside HttpFileUpload and come back as false.
            var success = HttpFileUpload(filename, fileMd5, timeout).Result;

            var fileInfo = new FileInfo(filename);
            _logService.Info($"description={description}, filename={Path.GetFileName(filename)}, bytes={fileInfo.Length}, md5={fileMd5}");

            if (!success)
            {
                _logService.Error(description + ": Failed to upload file - " + Path.GetFileName(filename));
                return false;
            }

            // The zip in the temp folder is removed only after a successful upload, and it stays
            // there on every failure path.
            Delete(filename);
            return true;
        }

        public Task<bool> GetUploadTask(string description)
        {
            // Returns an unstarted task that the caller has to Start. LongRunning hints to the
            // scheduler that the blocking Upload should get its own thread.
            return new Task<bool>(() => Upload(description), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Deletes files directly in the log folder, not in its subfolders, whose last write is
        /// more than two days before now. A missing folder means there is nothing to do.
        /// </summary>
        private void OnElapsed(object sender, ElapsedEventArgs e)
        {
            var directory = Path.Combine(_rootFolder, LOG_DIR);
            if (!Directory.Exists(directory))
            {
                return;
            }

            var logDir = new DirectoryInfo(directory);
            var files = logDir.GetFiles();

            foreach (var file in files)
            {
                try
                {
                    if (!file.Exists)
                    {
                        continue;
                    } 
                    if (file.LastWriteTime < DateTime.Now.AddDays(-2)) //only delete if file is 2 days old
                    {
                        file.Delete();
                    }
                }
                catch (IOException ex)
                {
                    // An IOException on one file is logged, and the loop moves on to the next
                    // file.
                    _logService.Error(ex,
                        "Unable to delete old log file " + ex.Message + ".");
                }
            }
        }

        /// <summary>
        /// Writes the entries of the named event log from the last six months to a text file. Each
        /// entry gets one line of pipe-separated fields padded to 15 characters, followed by its
        /// message. Returns false and logs a warning if reading or writing throws.
        /// </summary>
        private bool CollectEventLog(string logName, string outputPath)
        {
            var cutoff = DateTime.Now.AddMonths(-6);
            try
            {
                // The writer overwrites any existing file (append is false) and uses a
                // 150,000-character buffer.
                using (var eventLog = new EventLog(logName))
                using (var writer = new StreamWriter(outputPath, false, Encoding.Default, bufferSize: 150000))
                    foreach (EventLogEntry entry in eventLog.Entries)
                    {
                        if (entry.TimeGenerated < cutoff)
                            continue;
                        writer.Write(entry.MachineName.PadRight(15));
                        writer.Write(" | ");
                        // UserName can be null, so it falls back to an empty string before
                        // padding.
                        writer.Write((entry.UserName ?? string.Empty).PadRight(15));
                        writer.Write(" | ");
                        // Invariant culture keeps the timestamp format the same whatever the
                        // machine's regional settings.
                        writer.Write(entry.TimeGenerated.ToString(CultureInfo.InvariantCulture));
                        writer.Write(" | ");
                        writer.Write(entry.Source.PadRight(15));
                        writer.Write(" | ");
                        writer.WriteLine(entry.EntryType.ToStringExt().PadRight(15));
                        writer.WriteLine(entry.Message);
                    }
            }
            catch (Exception ex) // Handle case where the Event Log is unreadable.
            {
                _logService.Warn($"Failed to retrieve {logName} Event Log: " + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stages everything in a temp folder named after the user and the UTC time, zips that
        /// folder to a file beside it and returns the zip's full path, or an empty string on any
        /// exception. For example, username u1 gives a folder named u1- followed by 14 digits
        /// running from year to seconds.
        /// </summary>
        private string GenerateZipFile(string userName)
        {
            string tempZip;

            var timeGenerated = DateTime.UtcNow;
            var zipFolderName = $"{userName}-{timeGenerated:yyyyMMddHHmmss}";
            var tempFilename = zipFolderName + ".zip";
            try
            {
                var tempPath = Path.Combine(Path.GetTempPath(), zipFolderName);

                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }

                // Both roots are copied into the same staging folder, so a file at the same
                // relative path in the second root overwrites the copy taken from the first.
                CreateAndCopy(tempPath, _rootFolder);
                CreateAndCopy(tempPath, _squirrelRootFolder);
                // The results of these two calls are ignored: an unreadable log just leaves its
                // file missing or partial in the zip.
                CollectEventLog("System", Path.Combine(tempPath, "EventLogSystem.log"));
                CollectEventLog("Application", Path.Combine(tempPath, "EventLogApplication.log"));

                tempZip = Path.Combine(Path.GetTempPath(), tempFilename);
                // CreateFromDirectory throws if the zip path already exists, which happens when
                // two zips are made for the same user in the same second. The catch below then
                // returns an empty string.
                ZipFile.CreateFromDirectory(tempPath, tempZip);
                Directory.Delete(tempPath, true);

                return tempZip;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to generate Zip file.");
            }
            return string.Empty;
        }

        
        /// <summary>
        /// Mirrors the directory tree under rootFolder into tempPath and then copies every file
        /// across, overwriting existing copies. A file that fails to copy is logged and skipped.
        /// </summary>
        private void CreateAndCopy(string tempPath, string rootFolder)
        {
            // If either folder is missing, an error is logged and nothing is copied.
            if (!Directory.Exists(rootFolder) || !Directory.Exists(tempPath))
            {
                _logService.Error(rootFolder + " or " + tempPath + " does not exist.");
                return;
            }
            // Create all of the directories
            foreach (var folder in Directory.EnumerateDirectories(rootFolder, "*", SearchOption.AllDirectories))
            {
                // With root C:\A\ and staging folder T, the folder C:\A\log becomes T\log.
                Directory.CreateDirectory(folder.Replace(rootFolder, tempPath + "\\"));
            }
            // Copy all the files & Replaces any files with the same name
            var sourceDir = new DirectoryInfo(rootFolder);
            foreach (var currentFile in sourceDir.EnumerateFiles("*.*", SearchOption.AllDirectories))
            {
                if (currentFile.Exists && !string.IsNullOrEmpty(currentFile.DirectoryName))
                {
                    _logService.Info("***************************** Copying file=" + currentFile.Name);
                    try
                    {
                        // A file C:\A\log\x.txt becomes \log\x.txt after the replace and
                        // T\log\x.txt once prefixed with the staging path.
                        currentFile.CopyTo(
                            tempPath + currentFile.FullName.Replace(rootFolder, "\\"), true);
                    }
                    catch (Exception ex)
                    {
                        _logService.Warn(ex, "Unable to copy file");
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether File.Delete completed without throwing and logs any error. Upload does
        /// not check the result.
        /// </summary>
        private bool Delete(string fileName)
        {
            try
            {
                File.Delete(fileName);
                return true;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to delete file.");
            }
            return false;
        }

        /// <summary>
        /// For each entry in _folders, writes a heading, a dashed rule and one line per file, then
        /// lists the second root's files with no heading. The text goes to fileListing.txt in the
        /// data root, replacing any earlier listing, and is also logged.
        /// </summary>
        private bool GenerateFileListings()
        {
            try
            {
                var stringBuilder = new StringBuilder();
                
                foreach (var folder in _folders)
                {
                    // Display heading for given folder.
                    stringBuilder.AppendLine(folder.Value);
                    stringBuilder.AppendLine("----------------");

                    // Display contents of given folder
                    var directory = Path.Combine(_rootFolder, folder.Key);
                    UpdateFileListing(directory, stringBuilder);
                }

                UpdateFileListing(_squirrelRootFolder, stringBuilder);
                File.WriteAllText(Path.Combine(_rootFolder, FILE_LISTING), stringBuilder.ToString());
                _logService.Info("********************** fileListing=" + stringBuilder.ToString());
                return true;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to generate file listing file.");
            }
            return false;
        }

        /// <summary>
        /// Lists only the top-level files of the directory, each as its size in bytes, last write
        /// time and name, separated by tabs. A missing directory is logged as a warning and adds
        /// nothing.
        /// </summary>
        private void UpdateFileListing(string directory, StringBuilder fileListing)
        {
            if (!Directory.Exists(directory))
            {
                _logService.Warn("Directory does not exist " + directory);
                return;
            }

            var files = Directory.GetFiles(directory);

            foreach (var file in files)
            {
                var fi = new FileInfo(file);
                fileListing.AppendLine(string.Format("{0} \t {1} \t {2}",
                    fi.Length, fi.LastWriteTime, Path.GetFileName(file)));
            }
        }

        
        /// <summary>
        /// Posts the file as the "file" part of multipart form data to the BugLogUri cached in user
        /// preferences, with the MD5 added as the checksum query value. Returns true only for a
        /// success status code, and false if the post throws.
        /// </summary>
        private async Task<bool> HttpFileUpload(string filename, string fileMd5, TimeSpan? timeout = null)
        {
            var success = false;
            using (var fileContent = new StreamContent(File.Open(filename, FileMode.Open, FileAccess.Read)))
            {
                fileContent.Headers.ContentDisposition = 
                    new ContentDispositionHeaderValue("form-data") { Name = "\"file\"", FileName = "\"" + filename + "\"" };
                fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");

                try
                { 
                    using (var requestContent = new MultipartFormDataContent { fileContent })
                    {
                        // Get the URI from the cache
                        var uri = _userPreferenceCacheService.Misc.BugLogUri + "?checksum=" + fileMd5;

                        // The client is obtained from the connection provider for this URI and is
                        // not disposed here.
                        var httpClient = _connectionProvider.GetHttpClient(uri);

                        HttpResponseMessage response;
                        using (var cts = new CancellationTokenSource())
                        {
                            // Once the timeout passes (60 seconds if none is given), cancellation
                            // makes PostAsync throw, and the catch below turns that into false.
                            cts.CancelAfter(timeout ?? TimeSpan.FromSeconds(60));
                            response = await httpClient.PostAsync(uri, requestContent, cts.Token);
                        }
                        // The response body is read but discarded, because only the status code
                        // decides the result.
                        await response.Content.ReadAsStringAsync();
                        success = response.IsSuccessStatusCode;
                    }
                }
                catch (Exception e)
                {
                    _logService.Error(e, "ERROR uploading. file=" + filename);
                    success = false;
                }
            }
            return success;
        }
    }
}
