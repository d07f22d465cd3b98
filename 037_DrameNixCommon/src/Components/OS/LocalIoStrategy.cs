/*
 * Deletes files through the injected ISystemIOService and logs each outcome. Delete reports
 * success by checking that the file no longer exists afterwards. TryDelete wraps it: a missing
 * file is a silent no-op, and I/O or permission errors become a logged failure instead of an
 * exception.
 */
using System;
using System.IO;
using DrameNix.Contracts;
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
            return !_ioService.FileExists(fullFilePath);
        }

        /// <summary>
        /// Exceptions other than IOException and UnauthorizedAccessException still reach the
        /// caller. A logId of 42 adds "logID=42" to both messages. Success goes to the
        /// CallRecording logger, and failure is logged only when shouldLogOnDeleteFailure is true.
        /// </summary>
        public void TryDelete(string fullFileName, int? logId = null, bool shouldLogOnDeleteFailure = true)
        {
            if (!_ioService.FileExists(fullFileName))
            {
                return;
            }

            string logIdText = logId.HasValue ? $"logID={logId}" : "";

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
                _logService.Info("Deleted filename=" + Path.GetFileName(fullFileName) + " fullname=" + fullFileName + " " + logIdText, Loggers.CallRecording);
                return;
            }

            if (shouldLogOnDeleteFailure)
            {
                _logService.Error("Failed to delete filename=" + Path.GetFileName(fullFileName) + " fullname=" + fullFileName + " " + logIdText);
            }
        }
    }
}
