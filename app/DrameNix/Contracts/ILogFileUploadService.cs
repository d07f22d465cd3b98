/*
 * Log upload settings for the archive directory, log path and batch interval, with a login hook
 * and an async logout that returns a bool.
 */
using System.Threading.Tasks;

namespace DrameNix.Contracts
{
    public interface ILogFileUploadService
    {
        string ArchiveDirName { get; set; }

        string C9LogPath { get; set; }

        long LogBatchTimeMillis { get; set; }

        void OnLogin(string userName);

        Task<bool> OnLogout();
    }
}
