/*
 * Gives a developer a form to choose the installer, the executable to relaunch and a process ID,
 * then starts UpdateWindow with them, just as the command-line arguments would.
 */
using System.IO;
using Microsoft.Win32;
using System.Windows;

namespace AutoUpdater;

public partial class TestHarnessWindow
{
    public TestHarnessWindow()
    {
        InitializeComponent();
        // Prefills a default installer path in the temp folder and a fixed relaunch path, so a
        // test run needs only the Start click.
        MsiPathTextBox.Text = Path.Combine(Path.GetTempPath(), "Cloud9InstallerPerUser.msi");
        RelaunchPathTextBox.Text = @"C:\Program Files (x86)\Dalmemex Technologies LLC\Dalmemex\dramenix.exe";
    }

    private void BrowseForMsiInstaller(object sender, RoutedEventArgs e)
    {
        OpenFileDialog openFileDialog = new OpenFileDialog
        {
            Filter = "MSI Packages (*.msi)|*.msi|All files (*.*)|*.*"
        };

        if (openFileDialog.ShowDialog() == true)
        {
            MsiPathTextBox.Text = openFileDialog.FileName;
        }
    }

    private void BrowserForRelaunchExe(object sender, RoutedEventArgs e)
    {
        OpenFileDialog openFileDialog = new OpenFileDialog
        {
            Filter = "Executables (*.exe)|*.exe|All files (*.*)|*.*"
        };

        if (openFileDialog.ShowDialog() == true)
        {
            RelaunchPathTextBox.Text = openFileDialog.FileName;
        }
    }

    private void StartUpdate(object sender, RoutedEventArgs e)
    {
        // Both paths are required here; the PID box may be left empty.
        if (string.IsNullOrWhiteSpace(MsiPathTextBox.Text) || string.IsNullOrWhiteSpace(RelaunchPathTextBox.Text))
        {
            MessageBox.Show("Please provide a valid path for the MSI and the application to relaunch.", "Input Required", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return;
        }

        // Unparsable or empty PID text yields 0, which UpdateWindow treats as having no process to
        // wait for.
        _ = int.TryParse(PidTextBox.Text, out int pid);
        UpdateWindow updateWindow = new UpdateWindow(MsiPathTextBox.Text, pid, RelaunchPathTextBox.Text);
        updateWindow.Show();
        // The harness closes once the update window is shown, so the application keeps running
        // through that window.
        Close();
    }
}
