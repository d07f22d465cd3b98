/*
 * Declares machine and path queries, with free drive space available either as a float try-out
 * call or as an async long.
 */
using DrameNix.Common.Models;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.OS
{
    public interface ISystemService
    {
        string GetWorkingDirectory();

        bool TryGetAvailableDriveSize(string path, out float freeSpace);

        bool IsValidPath(string path);

        Task<long> GetAvailableDriveSizeInBytes(string path);

        string GetMachineName();
    }
}
