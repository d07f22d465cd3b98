/*
 * Deletes local files through ISystemIOService and logs the outcome. Delete judges success by
 * whether the file still exists afterwards. TryDelete skips missing files and turns IO and access
 * errors into a logged failure instead of an exception.
 */
using System;
using System.IO;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.OS
{
    public class LocalIoStrategy : ILocalServiceIoStrategy
    {
        private readonly ILogService _logService;
        private readonly ISystemIOService _ioService;

        public LocalIoStrategy(ILogService logService, ISystemIOService ioService)
        {
            _logService = logService;
            _ioService = ioService;
        }

        public bool Delete(string fullFilePath)
        {
            _ioService.FileDelete(fullFilePath);
            // Success is read from FileExists after the call, not from FileDelete itself.
            return !_ioService.FileExists(fullFilePath);
        }

        /// <summary>
        /// Exceptions other than IOException and UnauthorizedAccessException reach the caller. When
        /// logId is given, "logID=&lt;n&gt;" is appended to the message. A success is logged at
        /// Info to the Local logger, and a failure at Error only when shouldLogOnDeleteFailure is
        /// true.
        /// </summary>
        public void TryDelete(string fullFileName, int? logId = null, bool shouldLogOnDeleteFailure = true)
        {
            if (!_ioService.FileExists(fullFileName))
            {
                return;
            }

            bool deleted;
            try
            {
                deleted = Delete(fullFileName);
            }
            catch (IOException)
            {
                deleted = false;
            }
            catch (UnauthorizedAccessException)
            {
                deleted = false;
            }

            if (deleted)
            {
                _logService.Info(
                    "Deleted filename=" + Path.GetFileName(fullFileName) + " fullname=" + fullFileName + " " +
                    (logId == null ? "" : $"logID={logId}"), Loggers.Local);
                return;
            }

            if (shouldLogOnDeleteFailure)
            {
                _logService.Error(
                    "Failed to delete filename=" + Path.GetFileName(fullFileName) + " fullname=" + fullFileName + " " +
                    (logId == null ? "" : $"logID={logId}"));
            }
        }

        public bool CreateDirectory(string subFolder)
        {
            return false;
        }
    }
}
