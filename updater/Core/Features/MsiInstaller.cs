/*
 * Installs an MSI package by starting msiexec without a window and waiting for it to exit, telling
 * the caller's two callbacks about progress and status before and after. The exit code is returned
 * with its bits unchanged, as an unsigned number.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace AutoUpdater.Core.Features;

/// <summary>
/// Runs the Windows Installer on an MSI package, quietly, and returns its exit code.
/// </summary>
public class MsiInstaller
{
    private readonly Action<int> _progress;
    private readonly Action<string> _message;

    public MsiInstaller(Action<int> progress, Action<string> message)
    {
        _progress = progress;
        _message = message;
    }

    public async Task<uint> Install(string msiPath)
    {
        _message("Installing update...");
        _progress(0);

        // /qn runs with no UI, and /norestart leaves any reboot to the caller. The verbose log
        // goes beside the updater's own log, so a log path ending in update.log becomes
        // update.msi.log.
        var startInfo = new ProcessStartInfo
        {
            FileName = "msiexec.exe",
            Arguments = $"/i \"{msiPath}\" /qn /norestart /l*v \"{Path.ChangeExtension(Logger.LogFilePath, ".msi.log")}\"",
            UseShellExecute = false,
            CreateNoWindow = true
        };

        Logger.AddMessage($"Running msiexec {startInfo.Arguments}");
        // A null result from Process.Start becomes an exception, so the wait below always has a
        // process.
        using var process = Process.Start(startInfo) ?? throw new InvalidOperationException("msiexec did not start");
        await process.WaitForExitAsync();

        // Progress jumps straight from 0 to 100, with no intermediate values reported.
        _progress(100);
        _message("Installation finished");
        // unchecked keeps a negative exit code's bits, so -1 becomes 4294967295 rather than
        // throwing in a checked context.
        return unchecked((uint)process.ExitCode);
    }
}
