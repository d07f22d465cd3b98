/*
 * Uploads logs with a description, either as a blocking call or as a Task, each yielding a bool.
 */
using System.Threading.Tasks;

namespace DrameNix.Common.Components.LogUpload
{
    public interface ILogUploadService
    {
        Task<bool> GetUploadTask(string description);

        bool Upload(string description);
    }
}
