// Stand-in for CefSharp.Wpf.CefSettings (package CefSharp.Wpf): the settings the WPF browser's Cef
// is started with.
namespace CefSharp.Wpf
{
    public class CefSettings : CefSettingsBase
    {
    }
}
