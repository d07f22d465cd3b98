/*
 * View model contract for the neighbor setting screen, exposing the enabled flag, a submit
 * command, a load hook, a suppression flag and the application size service.
 */
using System.Windows.Input;
using QuabeVia.Components.Authentication.SplashScreen;
using DrameNix.Common;

namespace QuabeVia.Components.Authentication
{
    public interface IChangeNeighborSettingViewModel
    {
        bool IsNeighborEnabled { get; set; }
        ICommand SubmitCommand { get; }
        void OnLoaded();
        bool SuppressChangeNeighborSetting { get; set; }
        IApplicationSizeService ApplicationSizeService { get; }
    }
}
