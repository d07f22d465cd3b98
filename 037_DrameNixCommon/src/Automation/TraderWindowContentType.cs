/*
 * Names the three views a trader window can show: splash, login and main.
 */
namespace DrameNix.Common.Automation
{
    public enum TraderWindowContentType
    {
        SplashScreenView,

        LoginView,

        MainView
    }
}
