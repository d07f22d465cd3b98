/*
 * Holds three file-system helpers and a registry reader. RegistryUtil reads one DWORD or string
 * value from HKEY_LOCAL_MACHINE. ServiceIoStrategy checks whether files exist through
 * ISystemIOService, but deletes files and creates directories through
 * C9CallRecordingContract.ProxyWrapper, and it turns proxy exceptions into false.
 * SystemIOPermissionService probes whether a directory can be created, written, read and cleaned
 * up, using a small marker text file. SystemIOService implements ISystemIOService, and each of its
 * methods forwards to the matching System.IO call.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DrameNix.Common.Components.OS
{
    public class RegistryUtil
    {
        /// <summary>
        /// Returns an empty string when the key is missing, when the value is missing, or when the
        /// value is neither DWORD nor string. A DWORD comes back as decimal text, so 1 gives "1".
        /// </summary>
        public static string GetRegistryValue(string key, string name)
        {
            string result = string.Empty;
            var regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key);
            if (regKey == null) return result;
            try
            {
                // GetValueKind throws for a value name that does not exist. The catch below logs
                // that and keeps the empty result.
                var kind = regKey.GetValueKind(name);
                if (kind == Microsoft.Win32.RegistryValueKind.DWord || kind == Microsoft.Win32.RegistryValueKind.String)
                {
                    result = regKey.GetValue(name).ToString();
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Unable to read CRWS registry. message={e.Message}");
            }

            return result;
        }

        private static readonly C9Logging.Contracts.ILogService _logService = DrameNix.Common.Components.Logging.LogService.Instance;
    }

    public class ServiceIoStrategy : ILocalServiceIoStrategy

    {
        private readonly C9Logging.Contracts.ILogService _logService;
        private readonly ISystemIOService _ioService;

        public ServiceIoStrategy(C9Logging.Contracts.ILogService logService, ISystemIOService ioService)
        {
            _logService = logService;
            _ioService = ioService;
        }

        public bool Delete(string fullFilePath)
        {
            bool deleted = false;
            try
            {
                // Any exception from the proxy call is logged and reported as false.
                deleted = C9CallRecordingContract.ProxyWrapper.Instance().Delete(fullFilePath);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Service Proxy Error. Client could not Delete. path={fullFilePath}");
            }

            return deleted;
        }

        public bool CreateDirectory(string subFolder)
        {
            bool created = false;
            try
            {
                created = C9CallRecordingContract.ProxyWrapper.Instance().CreateDirectory(subFolder);
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Service Proxy Error. Client could not CreateDirectory. path={subFolder}");
            }

            return created;
        }

        public void TryDelete(string fullFileName, int? logId = null, bool shouldLogOnDeleteFailure = true)
        {
            // Existence is checked locally through ISystemIOService, while the delete itself goes
            // through the proxy. An absent file returns quietly with nothing logged.
            if (!_ioService.FileExists(fullFileName)) return;

            if (Delete(fullFileName))
            {
                // The log ID is appended only when one is given, so a logId of 42 adds "logID=42".
                _logService.Info(
                    $"Deleted filename={Path.GetFileName(fullFileName)} fullname={fullFileName} {(!logId.HasValue ? "" : $"logID={logId}")}");
                return;
            }

            // Callers can turn off the failure entry. A failed delete never throws either way.
            if (shouldLogOnDeleteFailure)
            {
                _logService.Error(
                    $"Failed to delete filename={Path.GetFileName(fullFileName)} fullname={fullFileName} {(!logId.HasValue ? "" : $"logID={logId}")}");
            }

        }
    }

    public class SystemIOPermissionService : ISystemIOPermissionService
    {
        private readonly C9Logging.Contracts.ILogService _logService;
        private readonly ISystemIOService _systemIOService;

        public SystemIOPermissionService(C9Logging.Contracts.ILogService logService, ISystemIOService systemIOService)
        {
            _logService = logService;
            _systemIOService = systemIOService;
        }

        /// <summary>
        /// Returns false for any exception while checking or creating the directory. It also
        /// returns false when the directory is still absent after CreateDirectory.
        /// </summary>
        public bool TryWrite(string path, string fileName)
        {
            try
            {
                if (!_systemIOService.DirectoryExists(path))
                {
                    _systemIOService.CreateDirectory(path);
                    if (!_systemIOService.DirectoryExists(path))
                    {
                        _logService.Error($"CRWS directory doesn't exists path={path}");
                        return false;
                    }
                }
            }
            catch
            {
                _logService.Error($"CRWS directory doesn't exists path={path}");
                return false;
            }

            // The marker file is fileName plus .txt inside path, so path C:\Data and fileName
            // probe give C:\Data\probe.txt. Its content is a fresh Guid, and any existing file of
            // that name is overwritten.
            string path2 = _systemIOService.PathCombine(path, fileName + ".txt");
            try
            {

                _systemIOService.WriteAllText(path2, Guid.NewGuid().ToString());
                return true;
            }
            catch
            {
                _logService.Error($"Failed to write file in CRWS. path={path2}");
            }

            return false;
        }

        /// <summary>
        /// Returns false without trying when the directory is missing. Any delete exception is
        /// swallowed and also gives false. File.Delete does not throw for a missing file, so an
        /// absent marker still counts as success.
        /// </summary>
        public bool TryDelete(string path, string fileName)
        {
            bool result = false;
            if (!_systemIOService.DirectoryExists(path))
            {
                _logService.Error($"CRWS directory doesn't exists path={path}");
                return result;

            }

            try
            {
                string path2 = _systemIOService.PathCombine(path, fileName + ".txt");
                _systemIOService.FileDelete(path2);
                result = true;
            }
            catch (Exception) { }

            return result;
        }

        /// <summary>
        /// Succeeds only if the marker can be written first. It then reads the first file the
        /// directory listing returns, and any exception while doing so gives false. This method
        /// does not delete the marker.
        /// </summary>
        public bool TryRead(string path, string fileName)
        {
            bool result = false;
            if (!TryWrite(path, fileName))
                return result;

            try
            {
                string path2 = _systemIOService.DirectoryGetFiles(path)[0];
                _systemIOService.FileReadAllBytes(path2);
                result = true;
            }
            catch (Exception)
            {
            }

            return result;
        }
    }

    public class SystemIOService : ISystemIOService
    {
        public string[] DirectoryGetFiles(string path)
        {
            return Directory.GetFiles(path);
        }

        public byte[] FileReadAllBytes(string path)
        {
            return File.ReadAllBytes(path);
        }

        public string FileReadAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public FileStream FileCreate(string path)
        {
            return File.Create(path);
        }

        public FileStream FileOpen(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return File.Open(path, mode, access, share);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public void FileDelete(string path)
        {
            File.Delete(path);
        }

        public void FileMove(string sourceFileName, string destFileName)
        {
            File.Move(sourceFileName, destFileName);
        }

        /// <summary>
        /// With overwrite false, copying onto an existing file throws an IOException.
        /// </summary>
        public void FileCopy(string sourceFileName, string destFileName, bool overwrite = false)
        {
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        public char[] PathGetInvalidPathChars()
        {
            return Path.GetInvalidPathChars();
        }

        public string PathGetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        public bool PathHasExtension(string path)
        {
            return Path.HasExtension(path);
        }

        public string PathGetTempPath()
        {
            return Path.GetTempPath();
        }

        public string PathGetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public string PathChangeExtension(string path, string extension)
        {
            return Path.ChangeExtension(path, extension);
        }

        public string PathCombine(string path1, string path2)
        {
            return Path.Combine(path1, path2);
        }

        public string PathCombine(string path1, string path2, string path3)
        {
            return Path.Combine(path1, path2, path3);
        }

        public string PathGetDirectoryName(string path)
        {
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Throws FileNotFoundException when the file does not exist, because FileInfo.Length needs
        /// the file.
        /// </summary>
        public long FileInfoLength(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            return fileInfo.Length;
        }

        /// <summary>
        /// File.GetLastWriteTime returns local time. For a missing file it gives a fixed default
        /// value instead of throwing.
        /// </summary>
        public DateTime FileGetLastWriteTime(string path)
        {
            return File.GetLastWriteTime(path);
        }

        public DateTime FileCreationTimeUtc(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            return fileInfo.CreationTimeUtc;
        }

        public DateTime FileCreationTime(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            return fileInfo.CreationTime;
        }

        public string PathGetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// Behaves the same as WriteAllText below: it creates the file or overwrites it.
        /// </summary>
        public void FileSave(string path, string content)
        {
            File.WriteAllText(path, content);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Without recursive, Directory.Delete throws when the directory still holds files or
        /// subdirectories.
        /// </summary>
        public void DeleteDirectory(string path, bool recursive = false)
        {
            Directory.Delete(path, recursive);
        }

        /// <summary>
        /// Returns the existing directory's info when the directory is already there. Any missing
        /// parent directories are created as well.
        /// </summary>
        public DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(path);
        }

        public void WriteAllText(string path, string contents)
        {
            File.WriteAllText(path, contents);
        }

        /// <summary>
        /// Enumerates lazily, unlike DirectoryGetFiles, so access errors can surface while the
        /// result is iterated rather than at the call.
        /// </summary>
        public IEnumerable<string> DirectoryEnumerateFiles(string path)
        {
            return Directory.EnumerateFiles(path);
        }

        public IEnumerable<string> DirectoryEnumerateFiles(string path, string searchPattern)
        {
            return Directory.EnumerateFiles(path, searchPattern);
        }

        public string[] FileReadAllLines(string path)
        {
            return File.ReadAllLines(path);
        }
    }
}
