/*
 * Drives the MSI per-user version manager through a check for version 2.0 and an updater launch.
 * It uses the real file system, with the temporary folder redirected to a private one. The updater
 * files built beside the test assembly are copied into a program folder, and the download fake
 * returns an empty MSI. The test then checks which updater files were copied and the command line
 * logged for starting the updater.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using C9Logging.Contracts;
using C9Theme;
using DrameNix.Common.Components.AutoUpdate;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.FileDownload;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Wpf.Config;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.Updater
{
    public class UpdaterStartTests
    {
        // The real file system, whose temporary folder is this test's own.
        public class InTemp : DispatchProxy
        {
            public static readonly string Folder = Directory.CreateTempSubdirectory().FullName;

            /// <summary>
            /// Every call except PathGetTempPath goes to a new SystemIOService, so the temporary
            /// path is the only thing that differs from the real service. Folder is created once,
            /// when the class is first used.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) =>
                method.Name == nameof(ISystemIOService.PathGetTempPath) ? Folder : method.Invoke(new SystemIOService(), args);
        }

        [Fact]
        public async Task The_program_copies_the_updater_it_was_built_with_and_starts_it_to_relaunch_its_executable()
        {
            // The program's folder: the updater's files as the build puts them beside the program's dll.
            var program = Directory.CreateDirectory(Path.Combine(InTemp.Folder, "program")).FullName;
            // Copies every file starting with "AutoUpdater." from the folder of the assembly
            // holding VersionManagerMsiPerUser into the program folder.
            foreach (var file in Directory.GetFiles(Path.GetDirectoryName(typeof(VersionManagerMsiPerUser).Assembly.Location), "AutoUpdater.*"))
                File.Copy(file, Path.Combine(program, Path.GetFileName(file)));
            var msi = Path.Combine(InTemp.Folder, "update.msi");
            File.WriteAllText(msi, "");
            var exe = Path.Combine(program, "DrameNix.exe");
            var log = Fake.Of<ILogService>();
            // The assembly fake reports the program exe as its location and 1.0 as its version,
            // below the offered 2.0. The download fake answers every call with the empty MSI.
            var manager = new VersionManagerMsiPerUser(log, DispatchProxy.Create<ISystemIOService, InTemp>(),
                Fake.Of<IAssemblyService>((name, args) => name == nameof(IAssemblyService.GetLocation) ? exe : name == nameof(IAssemblyService.GetAssemblyVersionObject) ? new Version(1, 0) : null),
                Fake.Of<IFileDownloadService>((name, args) => Task.FromResult(msi)), Fake.Of<IUserInfoCacheService>(),
                null, Fake.Of<IEnvironmentService>(), "rest.example");

            Assert.True(await manager.StartVersionManagement("2.0"));
            // The updater, a Windows program, cannot start here: the shell (WPF) is never asked to close.
            manager.LaunchAutoUpdater();

            // Each file the updater needs to start must have been copied into the updater folder
            // under the redirected temporary path.
            foreach (var needed in new[] { "AutoUpdater.Wpf.exe", "AutoUpdater.Wpf.dll", "AutoUpdater.Wpf.runtimeconfig.json", "AutoUpdater.Wpf.deps.json", "AutoUpdater.Core.dll" })
                Assert.True(File.Exists(Path.Combine(InTemp.Folder, "Cloud9Updater", needed)), needed);
            // The start message is found among the log fake's recorded calls by its prefix, and
            // exactly one such message must exist.
            var started = Fake.CallsOf(log).Select(c => c.Args[0] as string).Single(m => m?.StartsWith("Starting auto updater") == true);
            // The relaunch path quotes the exe together with its arguments, and the value after -s
            // appears masked in the log.
            Assert.Contains($"--relaunch-path \"{exe} -r rest.example -s:***\"", started);
            // The program's own location is the executable it runs as, not its dll.
            Assert.Equal(Environment.ProcessPath, new AssemblyService(new AppSettingsService()).GetLocation());
        }
    }
}
