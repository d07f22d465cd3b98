using System.Threading.Tasks;

namespace QuabeVia.Components.Authentication.SplashScreen
{
	/// <summary>
	/// CheckVdiMode is awaited, so the splash screen stays responsive while it runs.
	/// </summary>
	public interface ISplashScreenManager
	{
        /// <summary>
        /// These functions don't block the UI, they run sequentially as async tasks.
        /// </summary>
        Task CheckVdiMode();
    }
}
