/*
 * Contract for uploading logs with a description, either as an awaited task or synchronously.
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
