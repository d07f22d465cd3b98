/*
 * Lays out temporary app folders that hold a version file and two hex files. It then checks that
 * the firmware source provider lists the bundled and rollback sources and reports the version and
 * hex paths of the selected one. It also checks that a refresh falls back to the bundled source
 * once the rollback folder is gone. Without a version file, the bundled source is still listed but
 * marked unavailable.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using C9CloudHub.Wpf;
using C9Logging.Contracts;
using Xunit;

namespace DrameNix.Tests.CloudHub
{
    public class CloudHubFirmwareSourceTests
    {
        /// <summary>Logging does nothing.</summary>
        public class Quiet : DispatchProxy
        {
            /// <summary>
            /// Every member call on the proxied ILogService lands here and returns null.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args) => null;
        }

        /// <summary>
        /// Writes the version file, with a trailing newline, only when a version is given, and
        /// always writes both hex files, so a missing version is the only gap.
        /// </summary>
        private static string Files(string folder, string version)
        {
            Directory.CreateDirectory(folder);
            if (version != null)
            {
                File.WriteAllText(Path.Combine(folder, "fwversion.txt"), version + "\n");
            }
            File.WriteAllText(Path.Combine(folder, "MainCpuFirmware.hex"), ":00000001FF\n");
            File.WriteAllText(Path.Combine(folder, "LcdCpuFirmware.hex"), ":00000001FF\n");
            return folder;
        }

        /// <summary>
        /// A unique folder under the temp path that ends in a separator, so each test starts from
        /// an empty folder.
        /// </summary>
        private static string App() => Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        [Fact]
        public void TheUpgradeTakesTheVersionAndHexFilesOfTheSelectedSource()
        {
            // The spaces around the version show that the provider trims it: both the bundled name
            // and the required version read 0.0.40.2.
            var app = Files(App(), " 0.0.40.2 ");
            var rollback = Files(Path.Combine(app, "CloudHubFirmware", CloudHubFirmwareSourceProvider.RollbackPackageVersion), "0.0.36.1");
            var provider = new CloudHubFirmwareSourceProvider(DispatchProxy.Create<ILogService, Quiet>(), app);

            Assert.Equal(new[] { "Bundled firmware (0.0.40.2)", "Rollback 0.0.36.1" }, provider.FirmwareSources.Select(s => s.DisplayName));
            Assert.Equal("0.0.40.2", provider.GetRequiredFirmwareVersion());
            Assert.Equal(Path.Combine(app, "MainCpuFirmware.hex"), provider.GetMainCpuHexFile());

            provider.SelectedFirmwareSource = provider.FirmwareSources[1];
            Assert.Equal("0.0.36.1", provider.GetRequiredFirmwareVersion());
            Assert.Equal(Path.Combine(rollback, "LcdCpuFirmware.hex"), provider.GetLcdCpuHexFile());

            // Once the rollback files are gone, a refresh drops the choice back to the bundled firmware.
            Directory.Delete(rollback, true);
            provider.Refresh();
            Assert.Single(provider.FirmwareSources);
            Assert.Same(provider.BundledFirmwareSource, provider.SelectedFirmwareSource);
        }

        [Fact]
        public void WithoutAVersionFileNoFirmwareIsRequiredAndTheBundledSourceIsUnavailable()
        {
            var provider = new CloudHubFirmwareSourceProvider(DispatchProxy.Create<ILogService, Quiet>(), Files(App(), null));

            Assert.Null(provider.GetRequiredFirmwareVersion());
            Assert.False(provider.BundledFirmwareSource.IsAvailable);
            Assert.Equal("Bundled firmware", provider.BundledFirmwareSource.DisplayName);
        }
    }
}
