/*
 * Checks the updater's static logger and its signature check. Messages added before a failed
 * commit stay available for display and are written once, when a later commit succeeds. A file
 * without a valid signature, or a path with no file, is refused.
 */
using System.IO;
using AutoUpdater.Core.Features;
using Xunit;

namespace DrameNix.Tests.Updater
{
    public class UpdaterCoreTests
    {
        [Fact]
        public void ALogThatCannotBeSavedKeepsItsMessagesForTheErrorDialog()
        {
            var dir = Directory.CreateTempSubdirectory().FullName;
            // The log path points into a folder that does not exist, so the first Commit must fail
            // while keeping the message.
            Logger.LogFilePath = Path.Combine(dir, "missing-folder", "AutoUpdater.log");
            Logger.AddMessage("The installer path 'x.msi' is not valid.");

            Assert.False(Logger.Commit());
            Assert.Contains("The installer path 'x.msi' is not valid.", Logger.GetMessage());

            Logger.LogFilePath = Path.Combine(dir, "AutoUpdater.log");
            Assert.True(Logger.Commit());
            Logger.AddMessage("Relaunch path is null");
            Assert.True(Logger.Commit());

            var written = File.ReadAllText(Logger.LogFilePath);
            // The first message appears exactly once although two commits succeeded, so a
            // successful commit does not write the same message a second time.
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(written, "is not valid"));
            Assert.Contains("Relaunch path is null", written);
        }

        [Fact]
        public void TheProgramIsNotRelaunchedWithoutAValidSignature()
        {
            var file = Path.GetTempFileName();

            // An empty temporary file carries no signature, so it is refused. The path with no
            // file behind it is refused as well, and the logged reason contains "not found".
            Assert.False(SignatureValidation.VerifySignature(file));
            Assert.False(SignatureValidation.VerifySignature(file + ".missing"));
            Assert.Contains("not found", Logger.GetMessage());
        }
    }
}
