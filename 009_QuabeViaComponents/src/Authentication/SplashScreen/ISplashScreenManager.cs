/*
 * Declares one asynchronous VDI mode check for the splash screen.
 */
using System.Threading.Tasks;

namespace QuabeVia.Components.Authentication.SplashScreen
{
    public interface ISplashScreenManager
    {
        Task CheckVdiMode();
    }
}
