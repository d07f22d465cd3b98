/*
 * Uploads zipped client logs for the logged-in user and deletes old archived logs. OnLogin reads
 * the "mediaLogUpload" API URL from cached user info and starts a background loop only if one is
 * found. That loop pauses 35 minutes between passes. Each pass keeps zips in the archive folder
 * named for the current user, waits a random 1 to 14 minutes, and then posts each zip as multipart
 * form data with the user name in the path and a checksum in the query. A successful response
 * deletes the zip. Each pass also deletes "#"-marked client logs in ClientLogHelper.LogPath that
 * the helper judges seven days old or more.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Checksum;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mime;
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.MediaLogUpload
{
    public class MediaLogUploader : IMediaLogUploader
    {
        /// <summary>
        /// Token source of the running upload loop, replaced at each start and cleared by OnLogOff.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Reassigned on every OnLogin and read by uploads of the running loop.
        /// </summary>
        private string _clientLogUploadEndpoint;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ILogService _logService;
        private readonly ITaskFactory _taskFactory;
        private readonly IConnectionProvider _connectionProvider;
        private readonly IChecksumService _checksumService;
        private readonly ISystemIOService _systemIOService;

        public MediaLogUploader(
            IUserInfoCacheService userInfoCacheService,
            ILogService logService,
            ITaskFactory taskFactory,
            IConnectionProvider connectionProvider,
            IChecksumService checksumService,
            ISystemIOService systemIOService)
        {
            _userInfoCacheService = userInfoCacheService;
            _logService = logService;
            _taskFactory = taskFactory;
            _connectionProvider = connectionProvider;
            _checksumService = checksumService;
            _systemIOService = systemIOService;
        }

        public void OnLogin(string archivedLogsPath)
        {
            // With no endpoint, no loop is started. A loop from an earlier login is not cancelled
            // here.
            if (SetClientLogUploadEndpoint() == false)
            {
                return;
            }

            StartUploadPoller(archivedLogsPath);
        }

        public void OnLogOff()
        {
            // Cancel, dispose, then null, so a repeated logoff does nothing.
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = null;
        }

        /// <summary>
        /// Keeps only zips whose name, before the first "-", equals the user name; for example
        /// "C:\a\bob-clientlog-A.zip" matches "bob". A file name with no "-" is skipped.
        /// </summary>
        private List<string> FilterUploadableZips(List<string> uploadableZips, string username)
        {
            var output = new List<string>();
            foreach(string filepath in uploadableZips)
            {
                // Only backslashes count as separators. Without one, LastIndexOf returns -1 and
                // the whole string is used as the name.
                var indexOfSlash = filepath.LastIndexOf('\\');
                var filename = filepath.Substring(indexOfSlash + 1);

                // The variable is reused here to hold the position of the first "-".
                indexOfSlash = filename.IndexOf('-');
                if (indexOfSlash >= 0 && filename.Substring(0, indexOfSlash) == username)
                {
                    output.Add(filepath);
                }
            }
            return output;
        }

        private void StartUploadPoller(string archivedLogsPath)
        {
            _cts?.Cancel();
            _cts?.Dispose();
            _cts = new CancellationTokenSource();

            // The loop holds its own source, so replacing or clearing the field does not stop it
            // from seeing its own cancellation.
            var localCts = _cts;

            #pragma warning disable CS4014
            _taskFactory.StartNew(async () => {
                while(!localCts.IsCancellationRequested)
                {
                    try
                    {
                        // Every file in the folder is listed. Selection is by name only, with no
                        // extension check.
                        var uploadableZips =
                            _systemIOService.DirectoryGetFiles(archivedLogsPath).ToList();

                        var filteredUploadableZips = FilterUploadableZips(
                            uploadableZips,
                            _userInfoCacheService.Value.UserName);

                        if (filteredUploadableZips.Count > 0)
                        {
                            // Uploads are awaited, so cleanup and the 35 minute delay wait until
                            // every upload in this pass is finished.
                            await UploadClientLogs(filteredUploadableZips, localCts.Token);
                        }

                        // Runs on every pass, even when there was nothing to upload.
                        CleanUpArchivedClientLogs();

                        await Task.Delay(TimeSpan.FromMinutes(35), localCts.Token);
                        
                    }
                    catch (OperationCanceledException ex)
                    {
                        // Cancellation from this loop's own source passes silently and ends the
                        // loop. Any other cancellation is logged, and the next pass starts
                        // immediately.
                        if (localCts?.IsCancellationRequested == false)
                        {
                            new LogEventBuilder(_logService)
                                .Message("MediaLogUploader: received cancellation request from unknown source(most likely rest timeout) - ignoring:")
                                .Exception(ex)
                                .Error();
                        }
                    }
                    catch (Exception e)
                    {
                        // Any other failure is logged and followed by a 35 minute wait. A
                        // cancellation during that wait is ignored so that the while check exits.
                        new LogEventBuilder(_logService)
                            .Message("MediaLogUploader: An error occured while processing client log uploads.")
                            .Exception(e)
                            .Error();

                        try
                        {
                            await Task.Delay(TimeSpan.FromMinutes(35), localCts.Token);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                    }
                }
            });
            #pragma warning restore CS4014
        }

        private bool SetClientLogUploadEndpoint()
        {
            // Takes the first API entry named "mediaLogUpload". No match leaves the field null,
            // which the check below rejects.
            _clientLogUploadEndpoint = _userInfoCacheService.Value.Apis.FirstOrDefault(x => x.Name == "mediaLogUpload")?.Url;

            if (string.IsNullOrEmpty(_clientLogUploadEndpoint))
            {
                _logService.Info($"MediaLogUploader: failed to set _clientLogUploadEndpoint");
                return false;
            }
            else
            {
                _logService.Info($"MediaLogUploader: _clientLogUploadEndpoint set to ${_clientLogUploadEndpoint}");
                return true;
            }
        }

        /// <summary>
        /// Random.Next(1, 15) gives 1 to 14 minutes. A cancellation during that wait is not caught
        /// here and reaches the poller's OperationCanceledException handler.
        /// </summary>
        private async Task UploadClientLogs(List<string> clientLogs, CancellationToken token)
        {
            //wait a random period so that not all users upload at the exact same time.
            await _taskFactory.Delay(TimeSpan.FromMinutes(new Random().Next(1, 15)), token);

            foreach (string filepath in clientLogs)
            {
                // Cancellation is checked between files. A request already in flight is stopped
                // through the linked token below.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                var filename = string.Empty;
                try
                {
                    // The whole zip is read into memory, and the checksum is computed over exactly
                    // the bytes that are sent.
                    var zipContent = _systemIOService.FileReadAllBytes(filepath);

                    var checksum = _checksumService.ComputeChecksum(zipContent);

                    filename = _systemIOService.PathGetFileName(filepath);
                    // A file whose name does not contain the user name anywhere is skipped,
                    // neither uploaded nor deleted.
                    if (!filename.Contains(_userInfoCacheService.Value.UserName))
                    {
                        continue;
                    }

                    using (var byteContent = new ByteArrayContent(zipContent))
                    {
                        byteContent.Headers.ContentType = new MediaTypeHeaderValue(MediaTypeNames.Application.Octet);
                        // The server receives the zip as a form field named "file" that carries
                        // the original file name.
                        byteContent.Headers.ContentDisposition =
                            new ContentDispositionHeaderValue("form-data")
                            {
                                Name = "file",
                                FileName = filename
                            };

                        using (var requestContent = new MultipartFormDataContent())
                        {
                            requestContent.Add(byteContent);
                            // For endpoint E, user bob and checksum C, this produces
                            // "E/bob?checksum=C".
                            var uri = _clientLogUploadEndpoint 
                                            + "/" 
                                            + _userInfoCacheService.Value.UserName
                                            + "?checksum=" + checksum;

                            var httpClient = _connectionProvider.GetHttpClient(uri);

                            // client side timeout.
                            using (var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(120)))
                            using (var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(token, timeoutCts.Token))
                            {
                                // The request is aborted after 120 seconds or when the poller is
                                // cancelled, whichever comes first. Either abort throws into the
                                // catch below, so it is logged and the loop moves on to the next
                                // file.
                                HttpResponseMessage httpResponse = await httpClient.PostAsync(uri, requestContent, linkedCts.Token);

                                if (httpResponse.IsSuccessStatusCode)
                                {
                                    // The zip is deleted only on a success status. On failure it
                                    // stays in the folder and the next pass retries it.
                                    _systemIOService.FileDelete(filepath);
                                }
                                else
                                {
                                    new LogEventBuilder(_logService)
                                        .Message("MediaLogUploader: ERROR uploading file")
                                        .Property("filename", filename)
                                        .Property("statuscode", httpResponse.StatusCode.ToString())
                                        .Error();
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure on one file is logged, and the remaining files are still
                    // attempted.
                    new LogEventBuilder(_logService)
                        .Message("MediaLogUploader: ERROR uploading file")
                        .Exception(e)
                        .Property("filename", filename)
                        .Error();
                }
            }
        }

        private void CleanUpArchivedClientLogs()
        {
            // The list holds bare file names. "#" marks logs that were already archived, and only
            // names containing the current user name are kept.
            var archivedClientLogs = _systemIOService
                .DirectoryGetFiles(ClientLogHelper.LogPath)
                .Select(Path.GetFileName)
                .Where(filename => filename.Contains("#") && filename.Contains("client_") && filename.Contains(_userInfoCacheService.Value.UserName))
                .ToList();

            foreach (var archivedClientLog in archivedClientLogs)
            {
                try
                {
                    // The helper decides the age from the bare file name alone.
                    if (ClientLogHelper.IsClientLog7DaysOrOlder(archivedClientLog))
                    {
                        // The full path is rebuilt here because the list holds only file names.
                        _systemIOService.FileDelete(Path.Combine(ClientLogHelper.LogPath, archivedClientLog));
                    }
                }
                catch (Exception e)
                {
                    new LogEventBuilder(_logService)
                        .Message("MediaLogArchiver: Error on cleaning up file after rotation")
                        .Exception(e)
                        .Property("filename", archivedClientLog)
                        .Error();
                }
            }
        }
    }
}
