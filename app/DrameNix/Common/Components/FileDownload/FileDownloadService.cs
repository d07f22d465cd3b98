using C9Logging.Contracts;
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.OS;

namespace DrameNix.Common.Components.FileDownload
{
    public sealed class FileDownloadService : IFileDownloadService
    {
        private readonly ILogService _logService;
        private readonly ISystemIOService _ioService;
        private readonly IConnectionProvider _connectionProvider;

        /// <summary>
        /// Timestamped name, e.g. download_20240101_120000, used when no file name can be derived.
        /// </summary>
        private static string DefaultFileName => $"download_{DateTime.Now:yyyyMMdd_HHmmss}";
        private string DefaultFileFullPath => _ioService.PathCombine(_ioService.PathGetTempPath(), DefaultFileName);

        public FileDownloadService(ILogService logService, ISystemIOService ioService, IConnectionProvider connectionProvider)
        {
            this._logService = logService;
            this._ioService = ioService;
            this._connectionProvider = connectionProvider;
        }

        /// <summary>
        /// Sends a GET, reads headers only, and returns true only for a success status;
        /// cancellation and errors both give false.
        /// </summary>
        public async Task<bool> IsFileAvailable(string url, CancellationToken cancellationToken = default)
        {
            try
            {
                HttpClient httpClient = _connectionProvider.GetHttpClient(url);

                using (var response = await httpClient.GetAsync(new Uri(url), HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (OperationCanceledException)
            {
                // Op cancelled
            }
            catch (Exception ex)
            {
                _logService.Warn(ex);
            }

            return false;
        }

        /// <summary>
        /// Downloads the file from the specified URL to the specified path, allowing cancellation via <paramref name="cancellationToken"/> and
        /// reporting of download progress via <paramref name="progress"/>, both optional.
        /// </summary>
        /// <param name="url">The URL to download the file from.</param>
        /// <param name="savePath">The path to save the file to.</param>
        /// <param name="progress">Optional <see cref="IProgress{T}"/> instance that will receive progress updates.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to cancel the download operation. </param>
        /// <returns>The file path if the download was successful, or <see langword="null"/> 
        /// if the download was cancelled, failed or is incomplete.</returns>
        public Task<string> DownloadAsync(string url, string savePath = null, IProgress<DownloadProgress> progress = null, CancellationToken cancellationToken = default)
            => Task.Run(() => Download(url, savePath, progress, cancellationToken), cancellationToken);

        /// <summary>
        /// Same as <see cref="DownloadAsync"/> but runs at low priority on the thread pool.
        /// </summary>
        public Task<string> DownloadAsyncWithLowPriority(string url, string savePath = null, IProgress<DownloadProgress> progress = null, CancellationToken cancellationToken = default)
            => Task.Run(() =>
            {
                // Priority is never restored, so the pool thread goes back to the pool at lowest
                // priority.
                Thread.CurrentThread.Priority = ThreadPriority.Lowest;
                return Download(url, savePath, progress, cancellationToken);
            }, cancellationToken);

        /// <summary>
        /// Same as <see cref="Download"/> but runs at low priority on the calling thread, restoring the previous priority afterwards.
        /// </summary>
        public string DownloadWithLowPriority(string url, string savePath = null, IProgress<DownloadProgress> progress = null, CancellationToken cancellationToken = default)
        {
            // Restored afterwards, but only on normal return; Download catches its own exceptions,
            // so this holds unless something escapes it.
            var previousThreadPriority = Thread.CurrentThread.Priority;
            Thread.CurrentThread.Priority = ThreadPriority.Lowest;
            string result = Download(url, savePath, progress, cancellationToken);
            Thread.CurrentThread.Priority = previousThreadPriority;
            
            return result;
        }

        /// <summary>
        /// Downloads the file from the specified URL to the specified path.
        /// </summary>
        /// <param name="url">The URL to download the file from.</param>
        /// <param name="savePath">The path to save the file to.</param>
        /// <param name="progress">Optional <see cref="IProgress{T}"/> instance that will receive progress updates.</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> to cancel the download operation if desired.</param>
        /// <returns>The file path if the download was successful, <see langword="null"/> if the download was cancelled, failed or is incomplete.</returns>
        public string Download(string url, string savePath = null, IProgress<DownloadProgress> progress = null, CancellationToken cancellationToken = default)
        {
            string finalFileSavePath;
            try
            {
                var httpClient = _connectionProvider.GetHttpClient(url);
                // The path is resolved before the request, so an unusable save path falls back to
                // a temp path rather than failing.
                finalFileSavePath = GetFileSavePath(savePath, url);

                // Headers only, so the body streams instead of being buffered in memory;
                // non-success status throws and gives null.
                using var response = httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancellationToken).GetAwaiter().GetResult();
                response.EnsureSuccessStatusCode();

                // -1 marks an unknown length, which keeps progress at 0% and makes the result null
                // even when every byte arrives.
                var downloadProgress = new DownloadProgress() { TotalBytesToReceive = response.Content.Headers.ContentLength ?? -1L };
                using var contentStream = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult();

                // FileMode.Create overwrites any existing file; a failed or partial download
                // leaves that partial file on disk.
                using var fileStream = new FileStream(finalFileSavePath, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);

                var buffer = new byte[8192];
                int bytesRead;
                var lastPercent = 0d;
                // Synchronous reads on purpose, since this method blocks its caller; the token is
                // checked once per chunk inside this loop.
                while ((bytesRead = contentStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    fileStream.Write(buffer, 0, bytesRead);
                    downloadProgress.BytesReceived += bytesRead;

                    // report only on whole-percent steps
                    if (downloadProgress.ProgressPercentage - lastPercent >= 1)
                    {
                        lastPercent = downloadProgress.ProgressPercentage;
                        progress?.Report(downloadProgress);
                    }
                }

                // Always sends a final report so listeners see the end state even when the last
                // step was under one percent.
                progress?.Report(downloadProgress);

                _logService.Trace($"Is download complete: {downloadProgress.IsComplete} - {downloadProgress.BytesReceived}/{downloadProgress.TotalBytesToReceive} received - {downloadProgress.ProgressPercentage}%");

                // Only a full byte count against a known length counts as success; otherwise the
                // caller gets null.
                return downloadProgress.IsComplete ? finalFileSavePath : null;
            }
            catch (OperationCanceledException)
            {
                // leave as null to indicate cancellation
                _logService.Warn("Download cancelled from " + url);
            }
            catch (Exception ex)
            {
                _logService.Warn(ex, "Failed to download file from " + url);
            }

            return null;
        }

        /// <summary>
        /// Determines the full path to save the file based on the provided save path and request Url.
        /// </summary>
        /// <param name="savePath">The save file path.</param>
        /// <param name="url">The file URL to download the file from if a file name cannot be derived from the save path.</param>
        /// <returns>A path to save a file to, or a default temp path if the derived path is invalid.</returns>
        private string GetFileSavePath(string savePath, string url)
        {
            string fileName, directoryPath;

            // Three cases: no path, a path with an extension taken as a file, or a path taken as a
            // directory.
            if (savePath is null)
            {
                // no save path provided, use url or default
                fileName = GetFileNameFromUri(new Uri(url)) ?? DefaultFileName;
                directoryPath = _ioService.PathGetTempPath();
            }
            else if (_ioService.PathHasExtension(savePath))
            {
                // has a file path - use it as is
                if (Path.IsPathRooted(savePath))
                {
                    // full path provided, use it
                    return savePath;
                }
                else
                {
                    // treat as just a file name and determine path
                    fileName = savePath;
                    directoryPath = _ioService.PathGetTempPath();
                }
            }
            else
            {
                // directory without file name specified - use url or default
                fileName = GetFileNameFromUri(new Uri(url)) ?? DefaultFileName;
                // If the directory cannot be created, the file goes to the temp directory instead.
                directoryPath = EnsureDirectoryExists(savePath) ? savePath : _ioService.PathGetTempPath();
            }

            var fileSavePath = _ioService.PathCombine(directoryPath, fileName);
            // Any path failing validation is replaced by a timestamped temp file name.
            return ValidatePath(fileSavePath) ? fileSavePath : DefaultFileFullPath;
        }

        private bool EnsureDirectoryExists(string directoryPath)
        {
            if (_ioService.DirectoryExists(directoryPath))
            {
                return true;
            }

            try
            {
                _ioService.CreateDirectory(directoryPath);
                return true;
            }
            catch (Exception ex)
            {
                _logService.Warn($"Failed to create directory: {directoryPath}. Error: {ex.Message}");
            }

            return false;
        }

        /// <summary>
        /// Returns null when the URL path gives no usable last segment, e.g. a URL ending in "/".
        /// </summary>
        private string GetFileNameFromUri(Uri uri)
        {
            try
            {
                var fileName = _ioService.PathGetFileName(uri.LocalPath);

                // does it look like file
                if (!string.IsNullOrWhiteSpace(fileName) && !fileName.Contains("/"))
                {
                    return fileName;
                }
            }
            catch (Exception ex)
            {
                _logService.Warn(ex, $"Failed to extract filename from URI: {uri}");
            }

            return null;
        }

        private bool ValidatePath(string path)
        {
            // Paths over 260 characters are rejected, matching the Windows MAX_PATH limit.
            if (path.Length > 260) // MAX_PATH on Windows
            {
                _logService.Warn("Path too long: " + path);
                return false;
            }

            var invalidChars = _ioService.PathGetInvalidPathChars();

            if (path.IndexOfAny(invalidChars) >= 0)
            {
                _logService.Warn("Path " + path + " contains invalid characters");
                return false;
            }
            return true;
        }
    }
}
