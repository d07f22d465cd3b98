/*
 * Appends the given lines to a per-user so-{username}.json file in a fixed folder, creating the
 * folder first if it is missing.
 */
using System.IO;

namespace MineTra.Components.Gateway
{
    public static class DebugLoggingExtensions
    {
        public static string _soDebugPath = @"C:\dev";
        public static void SoDebugging(this string[] messages, string username)
        {
            Directory.CreateDirectory(_soDebugPath);
            File.AppendAllLines(Path.Combine(_soDebugPath, $"so-{username}.json"), messages);
        }
    }
}
