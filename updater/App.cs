using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace AutoUpdater;

/// <summary>
///     Interaction logic for App.xaml
/// </summary>
public partial class App
{
    protected override void OnStartup(StartupEventArgs e)
    {
        #region workaround 

        // Returns the argument after the exact key, with quotes trimmed. It returns null if the
        // key is missing or is the last argument.
        string? Q(string key)
        {
            return e.Args
                .SkipWhile(arg => arg != key)
                .Skip(1)
                .FirstOrDefault()
                ?.Trim('"');
        }

        #endregion

        base.OnStartup(e);

        // if no arguments are given, user is running the executable directly (e.g. for test purposes)
        if (e.Args.Length == 0)
        {
            // if debugger is not attached, exit with code 1
            if (!Debugger.IsAttached)
            {
                // A direct launch without a debugger exits with code 1 and shows no window.
                Current.Shutdown(exitCode: 1);
                return;
            }

            // otherwise, show test harness
            var testHarnessWindow = new TestHarnessWindow();
            testHarnessWindow.Show();
            return;
        }

        // if in "squirrel-" mode, return without starting an update
        if (e.Args.First().Contains("squirrel"))
            return;

        var msiPath = Q("--msi-path");
        var pidToWaitValue = Q("--pid-to-wait");
        var relaunchPath = Q("--relaunch-path");
        // A missing or invalid PID gives 0, meaning no wait. Null paths are passed on, and
        // UpdateWindow handles them.
        _ = int.TryParse(pidToWaitValue, out var pidToWait);

        var updateWindow = new UpdateWindow(msiPath, pidToWait, relaunchPath);
        updateWindow.Show();
    }
}
