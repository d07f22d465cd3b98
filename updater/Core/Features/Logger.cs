using System;
using System.IO;
using System.Text;

namespace AutoUpdater.Core.Features;

/// <summary>
/// Collects the update's messages; Commit appends those not yet written to the log file.
/// </summary>
public static class Logger
{
    private static readonly object Sync = new();
    private static readonly StringBuilder Messages = new();
    private static int _committedLength;

    /// <summary>
    /// The log file, beside the updater unless set otherwise.
    /// </summary>
    public static string LogFilePath { get; set; } = Path.Combine(AppContext.BaseDirectory, "AutoUpdater.log");

    public static void AddMessage(string message)
    {
        lock (Sync)
        {
            Messages.AppendLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}");
        }
    }

    public static string GetMessage()
    {
        lock (Sync)
        {
            return Messages.ToString();
        }
    }

    /// <summary>
    /// Returns false when the log could not be written; the messages stay for GetMessage.
    /// </summary>
    public static bool Commit()
    {
        lock (Sync)
        {
            try
            {
                File.AppendAllText(LogFilePath, Messages.ToString(_committedLength, Messages.Length - _committedLength));
                _committedLength = Messages.Length;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
