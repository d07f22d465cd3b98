// Stand-in for CefSharp.OffScreen.CefSettings (package CefSharp.OffScreen): the settings the
// off-screen browser's Cef is started with.
namespace CefSharp.OffScreen
{
    public class CefSettings : CefSettingsBase
    {
    }
}
