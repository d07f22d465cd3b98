using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.FileDownload
{
    /// <summary>
    /// Interface for File Download Service.
    /// </summary>
    public interface IFileDownloadService
    {
        /// <summary>
        /// Lets the caller check availability before committing to a download.
        /// </summary>
        Task<bool> IsFileAvailable(string url, CancellationToken cancellationToken = default);
        /// <summary>
        /// Downloads file from specified url in a wrapped thread
        /// </summary>
        /// <param name="url">Download url</param>
        /// <param name="savePath">Download file path on machine. If not specified will generate file and return the path</param>
        /// <param name="progress">Reports file download progress</param>
        /// <param name="cancellationToken">Cancellation token</param>
        string Download(string url, string savePath = null, IProgress<DownloadProgress> progress = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// Same contract as Download but at lower priority, for background fetches.
        /// </summary>
        string DownloadWithLowPriority(string url, string savePath = null, IProgress<DownloadProgress> progress = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// Downloads file from specified url asynchronously
        /// </summary>
        /// <param name="url">Download url</param>
        /// <param name="savePath">Download file path on machine. If empty will generate file and return the path</param>
        /// <param name="progress">Reports file download progress</param>
        /// <param name="cancellationToken">Cancellation token</param>
        Task<string> DownloadAsync(string url, string savePath = null, IProgress<DownloadProgress> progress = null, CancellationToken cancellationToken = default);
        /// <summary>
        /// Async counterpart of DownloadWithLowPriority, with the same savePath rule.
        /// </summary>
        Task<string> DownloadAsyncWithLowPriority(string url, string savePath = null,
            IProgress<DownloadProgress> progress = null, CancellationToken cancellationToken = default);
    }
}
