namespace DrameNix.Common.EnhancedDirectory;

using Microsoft.Web.WebView2.Wpf;

/// <summary>
/// Holds the WebView2 control used by Enhanced Directory
/// DO NOT implement INotifyPropertyChanged, use backing variable based Prism Ioc Singleton
/// </summary>
/// <remarks>
/// Because the WebView2 control exists outside of the control of this class, this class is
/// what creates and disposes of the WebView2 control
/// </remarks>
public class EnhancedDirectoryContainer : IEnhancedDirectoryContainer
{
    /// <summary>
    /// Null before Start and after Stop, so callers must check for null before they use the
    /// control.
    /// </summary>
    public WebView2? WebView2 { get; private set; }

    public void Start()
    {
        // Repeated Start calls keep the existing control instead of creating a second one.
        WebView2 ??= new WebView2();
    }

    public void Stop()
    {
        // Disposing and then clearing the field lets a later Start create a fresh control.
        WebView2?.Dispose();

        WebView2 = null;
    }
}
