/*
 * Reports whether a WebView2 runtime is available and which version it is, and logs the outcome.
 */
using DrameNix.Common.Components.Logging;
using Microsoft.Web.WebView2.Core;
using System;
using System.Windows;

namespace DrameNix.Common.Components.WebView2
{
    public static class WebView2Check
    {
        public static bool IsWebView2RuntimeInstalled(out string version)
        {
            try
            {
                // null means “OS-provided runtime”
                version = CoreWebView2Environment.GetAvailableBrowserVersionString(null);

                LogService.Instance.Info("Using OS-provided WebView2 Runtime version: " + version);

                return !string.IsNullOrWhiteSpace(version) && version != "0.0.0.0";
            }
            catch (Exception ex)
            {
                LogService.Instance.Error(ex);
                version = string.Empty;
                return false;
            }
        }
    }
}
