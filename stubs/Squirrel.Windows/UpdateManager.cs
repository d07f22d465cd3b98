// Stands in for the update manager of the Squirrel.Windows package, with only what the parts call.
// The update folder (a path or a file: URI) holds a file RELEASES, one release a line:
// "<version> <package file>", the package being a zip of the app's files in the same folder.
// The app runs from <root>/app-<version>; a release is applied by copying its package into
// <root>/packages and unpacking it into <root>/app-<version>.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;

namespace Squirrel
{
    public interface IUpdateManager : IDisposable
    {
        Task<UpdateInfo> CheckForUpdate(bool ignoreDeltaUpdates = false);

        Task<ReleaseEntry> UpdateApp(Action<int> progress = null);
    }

    public enum ShortcutLocation
    {
        Desktop
    }

    public class ReleaseEntry
    {
        public Version Version { get; set; }

        public string Filename { get; set; }
    }

    public class UpdateInfo
    {
        public ReleaseEntry CurrentlyInstalledVersion { get; set; }

        public ReleaseEntry FutureReleaseEntry { get; set; }

        public List<ReleaseEntry> ReleasesToApply { get; set; }
    }

    public class UpdateManager : IUpdateManager
    {
        private readonly string _updateFolder;
        private readonly string _rootDirectory;

        /// <summary>
        /// The application name and the downloader are not used: the update folder is read from
        /// disk. The root defaults to the folder above the running app's folder.
        /// </summary>
        public UpdateManager(string urlOrPath, string applicationName = null, string rootDirectory = null, object urlDownloader = null)
        {
            _updateFolder = Uri.TryCreate(urlOrPath, UriKind.Absolute, out Uri uri) && uri.IsFile ? uri.LocalPath : urlOrPath;
            _rootDirectory = rootDirectory ?? Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory));
        }

        public Task<UpdateInfo> CheckForUpdate(bool ignoreDeltaUpdates = false)
        {
            return Task.Run(Check);
        }

        /// <summary>
        /// Applies the newest release of the update folder when it is not the one running, so a
        /// folder that holds only an older release downgrades the app. Returns null when there is
        /// nothing to apply.
        /// </summary>
        public Task<ReleaseEntry> UpdateApp(Action<int> progress = null)
        {
            return Task.Run(() =>
            {
                UpdateInfo info = Check();
                ReleaseEntry release = info.FutureReleaseEntry;
                if (release == null || release.Version == info.CurrentlyInstalledVersion?.Version)
                {
                    return null;
                }

                progress?.Invoke(0);
                string packages = Path.Combine(_rootDirectory, "packages");
                Directory.CreateDirectory(packages);
                string package = Path.Combine(packages, release.Filename);
                File.Copy(Path.Combine(_updateFolder, release.Filename), package, true);
                progress?.Invoke(50);
                ZipFile.ExtractToDirectory(package, Path.Combine(_rootDirectory, "app-" + release.Version), true);
                progress?.Invoke(100);
                return release;
            });
        }

        /// <summary>
        /// Makes no shortcut: the desktop's shortcuts are left as they are.
        /// </summary>
        public void CreateShortcutsForExecutable(string exeName, ShortcutLocation locations, bool updateOnly, string programArguments = null)
        {
        }

        /// <summary>
        /// Starts the given program, else the running program's file in the newest app- folder
        /// beside the running one, and ends this process.
        /// </summary>
        public static void RestartApp(string exeToStart = null, string arguments = null)
        {
            if (exeToStart == null)
            {
                string appFolder = Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
                string newest = Directory.GetDirectories(Path.GetDirectoryName(appFolder), "app-*")
                    .Where(d => AppFolderVersion(d) != null)
                    .OrderBy(AppFolderVersion)
                    .LastOrDefault();
                exeToStart = Path.Combine(newest ?? appFolder, Path.GetFileName(Environment.ProcessPath));
            }

            Process.Start(exeToStart, arguments ?? string.Empty);
            Environment.Exit(0);
        }

        public void Dispose()
        {
        }

        private UpdateInfo Check()
        {
            List<ReleaseEntry> releases = File.ReadAllLines(Path.Combine(_updateFolder, "RELEASES"))
                .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(fields => fields.Length == 2)
                .Select(fields => new ReleaseEntry { Version = Version.Parse(fields[0]), Filename = fields[1] })
                .OrderBy(r => r.Version)
                .ToList();

            Version running = AppFolderVersion(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory));
            return new UpdateInfo
            {
                CurrentlyInstalledVersion = running == null ? null : new ReleaseEntry { Version = running },
                FutureReleaseEntry = releases.LastOrDefault(),
                ReleasesToApply = releases.Where(r => running == null || r.Version > running).ToList()
            };
        }

        private static Version AppFolderVersion(string folder)
        {
            string name = Path.GetFileName(folder);
            return name.StartsWith("app-") && Version.TryParse(name.Substring(4), out Version version) ? version : null;
        }
    }
}
