namespace DrameNix.Common.Components.AutoUpdate
{
    using DrameNix.Common.Components.FileDownload;
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;

    /// <summary>
    /// Overarching interface to represent what the update flow should look like
    /// </summary>
    public interface IVersionManager : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Downloads all needed files from the cdn.
        /// </summary>
        Task<bool> StartVersionManagement(string version = null, IProgress<DownloadProgress> progress = null);

        /// <summary>
        /// Starts the auto updater executable
        /// </summary>
        bool LaunchAutoUpdater();
    }

    /// <summary>
    /// Decides whether a download happens and in which direction the version moves.
    /// </summary>
    public enum UpdateMode
    {
        // Upgrade to a newer version of trader
        Upgrade,

        // Running an older version, but not downloading it now 
        NoDownload,

        // Downgrade to a older version
        Downgrade
    }

    /// <summary>
    /// The Squirrel or per-user MSI installer that an update is applied through.
    /// </summary>
    public enum UpdateMethod
    {
        Squirrel,
        MsiPerUser
    }
}
