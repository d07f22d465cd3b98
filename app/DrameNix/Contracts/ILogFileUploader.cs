using System;
using System.Threading.Tasks;

namespace DrameNix.Contracts
{
    /// <summary>
    /// Uploader that tracks its disposal state.
    /// </summary>
    public interface ILogFileUploader : IDisposable
    {
        /// <summary>
        /// Batch interval in milliseconds, so 60000 means one minute.
        /// </summary>
        long LogBatchTimeMillis { get; set; }

        // Task will be completed when folders are successfully uploaded.
        Task UploaderTask { get; }

        string ManifestFilePath { get; }

        string ArchivePath { get; }

        string UploadingPath { get; }

        /// <summary>
        /// True while disposal is under way but not finished.
        /// </summary>
        bool IsBeingDisposed { get; }

        bool IsDisposed { get; }
    }
}
