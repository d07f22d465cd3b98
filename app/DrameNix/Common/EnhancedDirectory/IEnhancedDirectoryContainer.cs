/*
 * Starts and stops a container exposing a WebView2 control for the directory.
 */
using Microsoft.Web.WebView2.Wpf;

namespace DrameNix.Common.EnhancedDirectory
{
    public interface IEnhancedDirectoryContainer
    {
        void Start();
        void Stop();
        WebView2 WebView2 { get; }
    }
}
