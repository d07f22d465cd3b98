/*
 * View model state for the splash screen: a loading flag and whether the VDI check has completed.
 */
namespace QuabeVia.Components.Authentication.SplashScreen
{
	public interface ISplashScreenViewModel
	{
		bool CheckVdiModeComplete { get; set; }
		bool IsLoading { get; set; }
	}
}
