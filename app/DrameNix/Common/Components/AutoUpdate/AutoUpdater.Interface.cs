using DrameNix.Common.Components.FileDownload;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.AutoUpdate
{
    /// <summary>
    /// Façade over the update flow that the UI binds to for status and progress.
    /// </summary>
    public interface IUpdateService
    {
        /// <summary>
        /// The message to update the gui with.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// True if the update process is in use.
        /// </summary>
        bool IsUpdateRunning { get; }

        /// <summary>
        /// True if the update is downloading the update.
        /// </summary>
        bool IsDownloading { get; }

        /// <summary>
        /// Used by any visual tracker to track the progress of the file download
        /// </summary>
        int ProgressPercentage { get; }

        /// <summary>
        /// Call this function after receiving the End User Messaging 1 URL
        /// </summary>
        Task<bool> StartVersionManagement(string version = null);

        /// <summary>
        /// True if QuabeVia is well configured for auto updates
        /// </summary>
        bool AreUpdatesEnabled { get; }
    }
}
