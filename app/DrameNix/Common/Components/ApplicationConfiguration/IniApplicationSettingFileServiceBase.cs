/*
 * Reads and writes key=value INI settings files in one fixed folder under local application data,
 * for settings types that fill themselves from a dictionary and export themselves to one. FillData
 * reads the first matching file in ordinal name order and parses its lines. Save writes a
 * timestamped backup, then the main file, then deletes surplus matching files. SaveAsync writes
 * only the main file, with no backup and no pruning. Derived classes supply Get and can redirect
 * paths through the Save arguments and the overridable backup path.
 */
using C9Logging.Contracts;
using DrameNix.Common.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public abstract class IniApplicationSettingFileServiceBase<T>
        : IApplicationSettingsFileService<T>
        where T : IDictionarySettings
    {
        protected readonly ILogService _logService;
        protected const string EXTENSION = ".ini";

        /// <summary>
        /// Matching files kept after a synchronous save, counted in ordinal name order. The main
        /// file counts as one of them because it matches the same name pattern.
        /// </summary>
        private const int FILE_KEEP_COUNT = 5;

        protected const string ERROR_TEXT = "Unable to read INI configuration file.";
        protected const string FileName = "QuabeViaProps";

        /// <summary>
        /// The static is initialised once for each closed generic type, but all of them resolve to
        /// the same folder.
        /// </summary>
        protected static string ConfigurationPath { get; }
            = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Dalmemex_Technologies\\QuabeVia\\other");

        protected static string ConfigurationFilePath { get; }
            = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Dalmemex_Technologies\\QuabeVia\\other", "QuabeViaProps.ini");

        public abstract T Get();

        protected IniApplicationSettingFileServiceBase(ILogService logService)
        {
            _logService = logService;
        }

        /// <summary>
        /// Unlike Set, this path makes no backup and deletes no old files.
        /// </summary>
        public virtual async Task<bool> SetAsync(T applicationSettings)
        {
            return await SaveAsync(applicationSettings, ConfigurationPath, ConfigurationFilePath);
        }

        public virtual bool Set(T applicationSettings)
        {
            return Save(applicationSettings, ConfigurationPath, ConfigurationFilePath, ConfigurationFileBackupPath, FileName);
        }

        /// <summary>
        /// This is evaluated on each access, so each Set call gets a name stamped to the second.
        /// Two saves within the same second write to the same backup name.
        /// </summary>
        protected virtual string ConfigurationFileBackupPath
        {
            get { return Path.Combine(ConfigurationPath, FileName + DateTime.Now.ToString("_ddMMyyyyhhmmss") + EXTENSION); }
        }

        /// <summary>
        /// Returns true only when a matching file exists, is read and filled without error. The
        /// plain main name sorts before its backups because '.' precedes '_' ordinally. If the main
        /// file is missing, the first backup in that order is read instead.
        /// </summary>
        protected bool FillData(IDictionarySettings settings, string directoryPath, string fileName)
        {
            try
            {
                var file = GetIniFiles(directoryPath, fileName).FirstOrDefault();
                if (file != null)
                {
                    // Blank lines and lines without '=' are skipped. Splitting at the first '='
                    // only lets values contain '=': "a = b=c" gives key "a" and value "b=c". Two
                    // keys equal after trimming make ToDictionary throw, which lands in the catch
                    // below.
                    var values = File.ReadAllLines(file.FullName)
                        .Where(x => !string.IsNullOrWhiteSpace(x) && x.Contains('='))
                        .Select(x => x.Split(new[] { '=' }, 2))
                        .ToDictionary(x => x[0].Trim(), x => x[1].Trim());
                    settings.Fill(values);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors from reading, parsing or Fill are logged and reported as false instead of
                // propagating.
                _logService.Error(ex, $"{ERROR_TEXT} - Path:{directoryPath} File:{fileName}");
            }

            return false;
        }

        /// <summary>
        /// Returns true only when the main file is written and pruning completes.
        /// </summary>
        protected bool Save(IDictionarySettings dictionarySettings, string directoryPath, string filePath, string backupPath, string fileName)
        {
            var iniLines = dictionarySettings.ToDictionary()
                .Select(x => $"{x.Key}={x.Value}")
                .ToList();

            var result = false;

            try
            {
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // A failed backup is logged but does not stop the main file from being written.
                try
                {
                    File.WriteAllLines(backupPath, iniLines);                    
                }
                catch(Exception ex)
                {
                    _logService.Error(ex, "Unable to save the backup configuraion file: " + filePath);
                }

                File.WriteAllLines(filePath, iniLines);
                
                // Matching files are listed after both writes, so the new backup is counted. If a
                // delete throws, the main file stays written but the method returns false.
                DeleteBackupFiles(GetIniFiles(directoryPath, fileName).ToList());
                result = true;
                _logService.Info("Saved configuraion file to: " + filePath);
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to save the configuraion file: " + filePath);
            }
            
            return result;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so a shorter settings set leaves no stale
        /// lines behind.
        /// </summary>
        public async Task<bool> SaveAsync(IDictionarySettings dictionarySettings, string directoryPath, string filePath)
        {
            // This query is lazy and is enumerated only when it is converted to bytes, inside the
            // try.
            var iniLines = dictionarySettings.ToDictionary()
                .Select(x => $"{x.Key}={x.Value}");

            var result = false;

            try
            {
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                var settingBytes = iniLines.StringArrayToBytes();
                using (var writer = new FileStream(filePath, FileMode.Create))
                {
                    await writer.WriteAsync(settingBytes, 0, settingBytes.Length);
                }

                result = true;
                _logService.Info("Saved configuraion file to: " + filePath);
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to save the configuraion file: " + filePath);
            }
            
            return result;
        }

        private void DeleteBackupFiles(List<FileInfo> configurationFiles)
        {
            // For example, with seven matching files the first five in ordinal name order are kept
            // and the last two are deleted.
            if (configurationFiles.Count <= FILE_KEEP_COUNT) return;

            foreach (var file in configurationFiles.Skip(FILE_KEEP_COUNT))
            {
                file.Delete();
            }
        }

        /// <summary>
        /// Results are yielded lazily, so the directory is read on first enumeration. Any error
        /// therefore surfaces inside the caller's try block.
        /// </summary>
        protected static IEnumerable<FileInfo> GetIniFiles(string directoryPath, string fileName)
        {
            var dirInfo = new DirectoryInfo(directoryPath);
            var iniFiles = dirInfo.GetFiles(fileName + "*.ini")
                .OrderBy(f => f.Name, StringComparer.Ordinal);
            foreach(var f in iniFiles)
            {
                yield return f;
            }
        }
    }
}
