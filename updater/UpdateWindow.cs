/*
 * Runs one update as soon as the window loads. It checks the installer path, waits for a given
 * process to exit, kills any remaining instances of the application, clears the relaunch
 * executable's folder, runs the MSI while showing progress, and then starts the executable again
 * if it is present and signed. Failures are logged and end in a countdown before the application
 * shuts down. Until Shutdown sets the close flag, the window cancels every attempt to close it.
 * Logger is shared by all steps: messages are added throughout and committed at the endings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using System.Windows;
using AutoUpdater.Core.Features;

namespace AutoUpdater;

public partial class UpdateWindow
{
    /// <summary>
    /// Can be null when App finds no matching argument; RunUpdateProcess and HandlePostInstallation
    /// check for that before use.
    /// </summary>
    private readonly string? _msiPath;
    /// <summary>
    /// Zero means there is no process to wait for; callers pass 0 when the PID text does not parse.
    /// </summary>
    private readonly int _pidToWait;
    private readonly string? _relaunchPath;
    /// <summary>
    /// False until Shutdown, so the Closing handler cancels each close attempt while the update
    /// runs.
    /// </summary>
    private bool _canClose;

    public UpdateWindow(string msiPath, int pidToWait, string relaunchPath)
    {
        InitializeComponent();

        _msiPath = msiPath;
        _pidToWait = pidToWait;
        _relaunchPath = relaunchPath;
        // The update starts after the window has loaded, so the status text and progress bar exist
        // when the steps write to them.
        Loaded += (_, _) => RunUpdateProcess();
        Closing += (_, e) => e.Cancel = !_canClose;
    }

    private async Task RunUpdateProcess()
    {
        try
        {
            if (_msiPath is null)
            {
                Logger.AddMessage($"{nameof(_msiPath)} is null.");
                await FailAndShutdown();
                return;
            }
            
            if (!File.Exists(_msiPath))
            {
                Logger.AddMessage($"The installer path '{_msiPath}' is not valid.");
                await FailAndShutdown();
                return;
            }

            // The order matters: the old process must exit and lingering instances be killed
            // before their folder is cleared and the installer runs.
            await WaitForProcessExit(_pidToWait);

            await CloseLingeringDrameNix();

            ClearInstallDirectory();

            uint installExitCode = await Install();
            // Besides 0, Windows Installer returns 3010 and 1641 for a successful install that
            // needs or has started a reboot; every other code is treated as failure.
            if (installExitCode is not (0 or 3010 or 1641))
            {
                await FailAndShutdown();
                return;
            }

            await HandlePostInstallation();

            Shutdown();
        }
        catch (Exception ex)
        {
            // An exception from any step ends in the same failure countdown as a bad path or exit
            // code.
            Logger.AddMessage(ex.Message);
            await FailAndShutdown();
        }
    }

    private async Task<uint> Install()
    {
        ProgressBar.Visibility = Visibility.Visible;
        // The installer reports through UpdateProgress and UpdateMessage, which marshal to the UI
        // thread through the Dispatcher, so it can call them from any thread.
        var installResult = await new MsiInstaller(UpdateProgress, UpdateMessage).Install(_msiPath!);
        // The uint code is cast through int to MsiInstallResult so the log shows both the number
        // and its name.
        Logger.AddMessage($"Installer Exit Code: {installResult} - {(Core.Domain.MsiInstallResult)(int)installResult}");
        ProgressBar.Visibility = Visibility.Hidden;
        return installResult;
    }

    private async Task HandlePostInstallation()
    {
        // Each early return in this method commits the log and shows the completion countdown
        // instead of relaunching, which leaves it to the user to start the application.
        if (_relaunchPath is null)
        {
            Logger.AddMessage("Relaunch path is null");
            Logger.Commit();
            await ShowInstallationCompleteCountdown();
            return;
        }

        // Splits off any arguments that were passed along with the relaunch path.
        var (executablePath, arguments) = GetExecutablePathAndArgs(_relaunchPath);

        if (!File.Exists(executablePath))
        {
            Logger.AddMessage($"Cannot find relaunch path at {executablePath}");
            Logger.Commit();
            await ShowInstallationCompleteCountdown();
            return;
        }

        // An unsigned executable is never started.
        if (!SignatureValidation.VerifySignature(executablePath))
        {
            Logger.Commit();
            await ShowInstallationCompleteCountdown();
            return;
        }

        var startInfo = new ProcessStartInfo
        {
            FileName = executablePath,
            Arguments = arguments,
            WorkingDirectory = Path.GetDirectoryName(executablePath)
        };

        try
        {
            StatusText.Text = "Launching Dalmemex";

            using Process? process = Process.Start(startInfo);

            // A process that exits within one second with a non-zero code counts as a failed
            // launch; one that is still running, or exits with 0, goes on to WaitLaunchOrTimeout.
            if (process?.WaitForExit(1000) == true && process.ExitCode != 0)
            {
                Logger.AddMessage(
                    $"Failed to launch Dalmemex after successful update: Dalmemex exited with code {process.ExitCode}. User will be prompted to launch manually");
                Logger.Commit();
                await ShowInstallationCompleteCountdown();
                return;
            }
        }
        catch (Exception exception)
        {
            Logger.AddMessage($"Error while launching {executablePath}. Error: {exception.Message}");
            Logger.Commit();
            await ShowInstallationCompleteCountdown();
            return;
        }

        await WaitLaunchOrTimeout();
    }

    /// <summary>
    /// Update the progress bar value.
    /// </summary>
    private void UpdateProgress(int percentage) => Dispatcher.BeginInvoke(() => ProgressBar.Value = percentage);

    /// <summary>
    /// Update the status message text box.
    /// </summary>
    private void UpdateMessage(string message) => Dispatcher.BeginInvoke(() => StatusText.Text = message);

    private async Task WaitForProcessExit(int processId)
    {
        // A PID of 0 skips waiting entirely.
        if (processId == 0)
        {
            return;
        }

        UpdateMessage("Waiting for Dalmemex to close...");

        await Task.Run(() =>
        {
            try
            {
                // GetProcessById throws when no process has that ID, for example because it has
                // already exited; the catch lets the update continue.
                using (Process process = Process.GetProcessById(processId))
                {
                    // Waits at most 90 seconds; after a timeout the update continues anyway.
                    if (!process.WaitForExit(90000))
                    {
                        Logger.AddMessage($"Dalmemex did not exit within timeout");
                    }
                }
            }
            catch
            {
                // ignored
            }
        });
    }

    private async Task FailAndShutdown()
    {
        // When Commit reports false, the log dialog lets the user copy the text before the
        // application shuts down.
        if (!Logger.Commit())
        {
            new LogErrorDialog() { Owner = this }.ShowDialog();
            Shutdown();
            return;
        }

        // Counts from 9 down to 1, one second per step, so shutdown follows after about nine
        // seconds.
        for (int countdown = 9; countdown > 0; countdown--)
        {
            StatusText.Text = $"Update failed, please contact support. ({countdown})";
            ProgressBar.Visibility = Visibility.Hidden;
            await Task.Delay(1000);
        }

        Shutdown();
    }


    private async Task ShowInstallationCompleteCountdown()
    {
        // Same nine-second countdown as FailAndShutdown, but it returns without shutting down;
        // RunUpdateProcess calls Shutdown afterwards.
        int countdown = 9;
        while (countdown > 0)
        {
            StatusText.Text = $"Installation Complete. You can now launch Dalmemex ({countdown})";
            ProgressBar.Visibility = Visibility.Hidden;
            await Task.Delay(1000);
            countdown--;
        }
    }
    
    private static (string ExecutablePath, string Arguments) GetExecutablePathAndArgs(string relaunchPath)
    {
        // don't know why this sometimes gets called with arguments
        int index = relaunchPath.IndexOf(".exe ", StringComparison.Ordinal);
        if (index == -1)
        {
            return (relaunchPath, string.Empty);
        }
        
        // For "C:\a\b.exe -s" the match is at index 6, so index + 4 keeps the first 10 characters
        // "C:\a\b.exe" and index + 5 skips the space, leaving "-s"; the ordinal search is
        // case-sensitive, so ".EXE " would not match.
        string executablePath = relaunchPath.Substring(0, index + 4);
        string arguments = relaunchPath.Substring(index + 5).Trim();
        
        return (executablePath, arguments);
    }

    private static async Task WaitLaunchOrTimeout(int timeoutMs = 5000)
    {
        // A fixed two-second delay comes before polling, so a call takes about seven seconds at
        // most with the default timeout.
        await Task.Delay(2000);

        try
        {
            using var cts = new CancellationTokenSource(timeoutMs);

            while (!cts.Token.IsCancellationRequested)
            {
                var processes = Process.GetProcessesByName("dramenix");

                foreach (var proc in processes)
                {
                    // Each handle is disposed at once, because only the count of matches is used.
                    proc.Dispose();
                }

                if (processes.Length > 0)
                {
                    return; // success
                }

                // When the token fires, Task.Delay throws OperationCanceledException, which is
                // swallowed, so a timeout ends quietly and only other errors are logged.
                await Task.Delay(100, cts.Token);
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            Logger.AddMessage(ex.Message);
            Logger.Commit();
        }
    }

    private void Shutdown()
    {
        // Must be set before the application shuts down, or the Closing handler would cancel the
        // window's close.
        _canClose = true;
        Application.Current.Shutdown();
        
        // Fallback: if the process is still alive 30 seconds later, a warning is logged and
        // Environment.Exit ends it.
        _ = Task.Run(() =>
        {
            Thread.Sleep(30000);
            Logger.AddMessage("WARN: AutoUpdater didn't shut down within 30s");
            Logger.Commit();
            Environment.Exit(0);
        });
    }

    /// <summary>
    /// Deletes the top-level files and then the subfolders of the relaunch executable's folder, when
    /// that executable is there and signed. The first error stops the clearing, but the install
    /// still runs.
    /// </summary>
    private void ClearInstallDirectory()
    {
        if (_relaunchPath == null) return;

        string executablePath = GetExecutablePathAndArgs(_relaunchPath).ExecutablePath;
        if (!File.Exists(executablePath) || !SignatureValidation.VerifySignature(executablePath)) return;

        string? installDir = Path.GetDirectoryName(executablePath);
        // Path.GetDirectoryName returns null for a root path, which leaves nothing to clear.
        if (installDir == null || !Directory.Exists(installDir)) return;

        Logger.AddMessage($"Clearing install directory: {installDir}");

        try
        {
            foreach (var file in Directory.GetFiles(installDir))
            {
                File.Delete(file);
            }
            
            foreach (var dir in Directory.GetDirectories(installDir))
            {
                // The recursive flag removes each subfolder along with all its contents.
                Directory.Delete(dir, true);
            }
        }
        catch (Exception ex)
        {
            Logger.AddMessage(ex.Message);
        }
    }

    private static async Task CloseLingeringDrameNix()
    {
        var processes = Process.GetProcessesByName("dramenix");
        
        foreach (var proc in processes)
        {
            try
            {
                Logger.AddMessage($"Closing DrameNix (PID {proc.Id})");
                proc.Kill();
            }
            catch (Exception ex)
            {
                Logger.AddMessage(ex.Message);
            }
            finally
            {
                proc.Dispose();
            }
        }

        // The two-second pause happens only when something was killed, which gives those processes
        // time to exit before their folder is cleared.
        if (processes.Length > 0)
        {
            await Task.Delay(2000);
        }
    }
}
