/*
 * Shared base for client log archivers. Subclasses decide what login and logoff do and call
 * StartArchivePoller, which runs a background loop with a 30 minute pause between passes. Each
 * pass lists files in ClientLogHelper.LogPath whose path contains "client_" and no "#", and keeps
 * those the helper judges older than 24 hours. It groups them by user name and the second
 * underscore-separated part of the file name into zip archives in the target folder. Each file is
 * renamed with a "#" once it has been added, so later passes skip it. Cts is shared with
 * subclasses, and cancelling it ends the loop.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.MediaLogUpload
{
    public abstract class MediaLogArchiverBase : IMediaLogArchiver
    {
        protected readonly ISystemIOService SystemIoService;
        protected readonly ITaskFactory TaskFactory;
        protected readonly ILogService LogService;
        protected readonly IUserInfoCacheService UserInfoCacheService;

        /// <summary>
        /// Token source of the running poller. It is replaced by each StartArchivePoller call and
        /// cancelled by the subclasses' OnLogOff.
        /// </summary>
        protected CancellationTokenSource Cts;
        
        protected MediaLogArchiverBase(
            ITaskFactory taskFactory,
            ISystemIOService systemIoService,
            ILogService logService,
            IUserInfoCacheService userInfoCacheService)
        {
            TaskFactory = taskFactory;
            SystemIoService = systemIoService;
            LogService = logService;
            UserInfoCacheService = userInfoCacheService;
        }

        public abstract void OnLogin(string pathToMoveLogs = "");
        public abstract void OnLogOff();

        protected void StartArchivePoller(string pathToMoveLogs)
        {
            // Cancels any loop started earlier by this instance before the replacement starts.
            Cts?.Cancel();
            Cts?.Dispose();
            Cts = new CancellationTokenSource();
            
            // The loop keeps its own source in this local. OnLogOff can null the field and a new
            // login can replace it, but the old loop still sees its own cancellation.
            var localCts = Cts;
            
            #pragma warning disable CS4014
            // The task is not awaited, so this method returns at once while the loop keeps running
            // in the background.
            TaskFactory.StartNew(async () => {
                while(!localCts.IsCancellationRequested)
                {
                    try
                    {
                        var clientLogsToArchive = GetArchivableClientLogs();
                        if (clientLogsToArchive.Count > 0)
                        {
                            ArchiveClientLogs(clientLogsToArchive, pathToMoveLogs);
                        }

                        // Passing the token wakes the delay as soon as the source is cancelled,
                        // instead of waiting the full 30 minutes.
                        await Task.Delay(TimeSpan.FromMinutes(30), localCts.Token);
                    }
                    catch(OperationCanceledException ex)
                    {
                        // A cancellation from this loop's own source is expected and passes
                        // silently, and the while check then exits. Any other cancellation is
                        // logged, and the loop goes straight to its next pass with no delay.
                        if (localCts?.IsCancellationRequested == false)
                        {
                            LogService.Error(ex, $"MediaLogArchiverBase: received cancellation request from unknown source(most likely rest timeout) - ignoring: {ex.Message}");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is logged and then waits 30 minutes before retrying.
                        // The inner catch ignores cancellation during that wait so that the while
                        // check ends the loop.
                        LogService.Error(ex, $"An error occured while archiving client log. message=\"{ex.Message}\"");

                        try
                        {
                            await Task.Delay(TimeSpan.FromMinutes(30), localCts.Token);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                    }
                }
            });
            #pragma warning restore CS4014
        }

        private List<string> GetArchivableClientLogs()
        {
            // "#" marks logs that were already archived. Both checks run on the whole path, so a
            // match in the directory part also counts.
            var clientLogs = SystemIoService
                .DirectoryGetFiles(ClientLogHelper.LogPath)
                .Where(filepath => !filepath.Contains("#") &&
                        filepath.Contains("client_"))
                .ToList();

            var archiveableClientLogs = new List<string>();
            foreach(var clientLog in clientLogs)
            {
                // Age is decided entirely by ClientLogHelper from the path.
                if (ClientLogHelper.IsClientLogOlderThan24Hr(clientLog))
                {
                    archiveableClientLogs.Add(clientLog);
                }
            }
            return archiveableClientLogs;
        }

        private void ArchiveClientLogs(List<string> clientLogsToArchive,
            string pathToMoveFiles)
        {
            var archivesToBeMade = new Dictionary<string, List<string>>();
            foreach (var filepath in clientLogsToArchive)
            {
                // For user bob, "client_A_1.log" splits into "client", "A" and "1.log", which
                // gives the zip name "bob-clientlog-A". Files that share the second part go into
                // the same zip.
                var separatedFileName = SystemIoService.PathGetFileName(filepath).Split('_');
                var zipFileName = $"{UserInfoCacheService.Value.UserName}-clientlog-{separatedFileName[1]}";
                if (!archivesToBeMade.ContainsKey(zipFileName))
                {
                    archivesToBeMade.Add(zipFileName, new List<string>());
                }
                archivesToBeMade[zipFileName].Add(filepath);
            }

            foreach(var archive in archivesToBeMade)
            {
                try
                {
                    // OpenOrCreate together with Update mode appends to a zip left by an earlier
                    // pass instead of replacing it. The "user-" prefix in the name is what
                    // MediaLogUploader filters on.
                    using (var zipToOpen = new FileStream(Path.Combine(pathToMoveFiles, archive.Key + ".zip"), FileMode.OpenOrCreate))
                    {
                        using (var archiveToAddFilesTo = new ZipArchive(zipToOpen, ZipArchiveMode.Update))
                        {
                            foreach (var filepath in archive.Value)
                            {
                                //Add file to zip file
                                var fileName = SystemIoService.PathGetFileName(filepath);
                                try
                                {
                                    archiveToAddFilesTo.CreateEntryFromFile(filepath, fileName);
                                    // A file is marked only after its entry was written. A file
                                    // that failed to add stays unmarked, and a later pass tries it
                                    // again.
                                    MarkClientLogArchived(filepath);
                                }
                                catch (IOException e)
                                {
                                   // Only IOException is handled per file, and the remaining files
                                   // still go into this zip. Other exceptions skip to the outer
                                   // catch and abandon the rest of this archive.
                                   LogService.Error(e,$"MediaLogArchiver: adding {fileName} to zip failed. File might be open or in use.");                       
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure in one archive does not stop the other archives from being made.
                    LogService.Error(e, $"MediaLogArchiver: error on creating fs or zip at archivePath.");
                }
            }
        }

        private void MarkClientLogArchived(string filepath)
        {
            //add # to filename.
            var indexOfDot = filepath.LastIndexOf('.');
            // The "#" goes in front of the character just before the last dot, so "client_A_1.log"
            // becomes "client_A_#1.log". A path with no dot makes the index negative, and Insert
            // throws before any move is tried.
            var markedFilepath = filepath.Insert(indexOfDot - 1, "#");
            try
            {
                // Rename failures are only logged. The file then stays unmarked and a later pass
                // adds it to the zip again.
                SystemIoService.FileMove(filepath, markedFilepath);
            }
            catch (IOException e)
            {
                LogService.Error(e, $"MediaLogArchiver: Marking ${SystemIoService.PathGetFileName(filepath)} failed. File is open or in use.");
            }
            catch (Exception e)
            {
                LogService.Error(e, $"MediaLogArchiver: Unable to move new file for ${SystemIoService.PathGetFileName(filepath)}.");
            }
        }
    }
}
