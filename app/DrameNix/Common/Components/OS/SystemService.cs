/*
 * Wraps environment and drive queries: the application base directory, the machine name, a simple
 * name check, and the free space on the drive that holds a path. The free space is also available
 * as a task run through the injected ITaskFactory.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using DrameNix.Common.Concurrency;

namespace DrameNix.Common.Components.OS
{
    public class SystemService : ISystemService
    {
        private readonly C9Logging.Contracts.ILogService _logService;
        private readonly ITaskFactory _taskFactory;

        public SystemService(C9Logging.Contracts.ILogService logService, ITaskFactory taskFactory)
        {
            _logService = logService;
            _taskFactory = taskFactory;
        }

        public string GetWorkingDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }


        /// <summary>
        /// Null or empty counts as valid. Otherwise any invalid file-name character, which includes
        /// the path separators, makes the name invalid, as does a leading or trailing dot. So
        /// "logs" passes, while ".logs", "logs." and "a\b" fail.
        /// </summary>
        public bool IsValidPath(string path)
        {

            try
            {
                string path2 = path;
                if (string.IsNullOrEmpty(path2))
                {
                    return true;
                }

                if (path2.IndexOfAny(Path.GetInvalidFileNameChars()) > -1 || path2[0] == '.' ||
                    path2[path2.Length - 1] == '.')
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex);
                return false;
            }

            return true;
        }

        public bool TryGetAvailableDriveSize(string path, out float freeSpace)
        {
            freeSpace = 0;
            try
            {
                DriveInfo drive = new DriveInfo(Path.GetPathRoot(path));
                // Free space is converted from bytes to MiB, so 2147483648 bytes gives 2048. The
                // method returns true only when the drive reports ready.
                freeSpace = (float)(drive.TotalFreeSpace / 1024f / 1024f);
                return drive.IsReady;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"Unable to get drive size info message={ex.Message}");
            }
            return false;
        }

        /// <summary>
        /// Runs on the injected task factory. A result of -1 stands for any failure, so callers
        /// must treat a negative value as unknown.
        /// </summary>
        public Task<long> GetAvailableDriveSizeInBytes(string path)
        {
            return _taskFactory.StartNew(() =>
            {
                try
                {
                    DriveInfo drive = new DriveInfo(Path.GetPathRoot(path));
                    return drive.TotalFreeSpace;
                }
                catch (Exception ex)
                {
                    _logService.Error(ex, $"Unable to get drive size info from path={path}; message={ex.Message}");
                    return -1L;
                }
            });
        }

        public string GetMachineName()
        {
            return Environment.MachineName;
        }
    }
}
