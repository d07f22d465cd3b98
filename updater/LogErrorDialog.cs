/*
 * Shows the text Logger has gathered and lets the user copy it to the clipboard or close the
 * dialog; UpdateWindow opens it when committing the log fails.
 */
using System.Windows;
using AutoUpdater.Core.Features;

namespace AutoUpdater;

/// <summary>
///     Interaction logic for LogErrorDialog.xaml
/// </summary>
public partial class LogErrorDialog
{
    public LogErrorDialog() : base()
    {
        InitializeComponent();
        LogTextBox.Text = Logger.GetMessage();
    }

    private void CopyLogToClipboard(object sender, RoutedEventArgs e)
    {
        Clipboard.SetText(Logger.GetMessage());
        MessageBox.Show("Log information copied to clipboard.", "Copied", MessageBoxButton.OK, MessageBoxImage.Asterisk);
    }

    private void CloseWindow(object sender, RoutedEventArgs e) => Close();
}
