/*
 * Declares version management with progress, error and download state, started with or without a
 * target version, blocking or as a Task.
 */
using System;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.Squirrel
{
    /// <summary>
    /// UpdateMode tells whether a change moves the version up or down, or skips the download.
    /// </summary>
    public enum UpdateMode
    {
        Upgrade,
        NoDownload,
        Downgrade
    }

    public interface IVersionManager : IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        string Message { get; }
        bool IsUpdateRunning { get; }
        bool IsDownloading { get; }
        int Progress { get; }
        bool HasError { get; }

        Task StartVersionManagementAsync(string version);
        Task StartVersionManagementAsync();
        void StartVersionManagement(string version);
        void StartVersionManagement();
    }
}
