using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using DrameNix.Common;
using QuabeVia.Components.CallHistory;
using QuabeVia.Components.Community;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.Settings;
using QuabeVia.Components.Transcription;
using QuabeVia.Components.Broadcast;
using QuabeVia.Components.Authentication;

namespace QuabeVia
{
    public class QuabeViaPrismModule : IModule
    {
        private readonly IContainerProvider _container;
        private readonly IRegionManager _regionManager;
        private bool _viewsRegistered;

        /// <summary>
        /// OnInitialized is called from the constructor, so the views are registered as soon as the
        /// module is built; a later call from Prism registers nothing more.
        /// </summary>
        public QuabeViaPrismModule(IRegionManager regionManager, IContainerProvider container)
        {
            _regionManager = regionManager;
            _container = container;
            OnInitialized(container);
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
        }

        public void OnInitialized(IContainerProvider container)
        {
            if (_viewsRegistered)
                return;
            _viewsRegistered = true;
            // Views in each region are registered in this order; each factory resolves a new
            // instance from the container.
            _regionManager.RegisterViewWithRegion(RegionName.MainRegion, () => _container.Resolve<BlankView>());
            _regionManager.RegisterViewWithRegion(RegionName.MainRegion, () => _container.Resolve<MainView>());
            _regionManager.RegisterViewWithRegion(RegionName.WorkingRegion, () => _container.Resolve<ButtonPad>());
            _regionManager.RegisterViewWithRegion(RegionName.WorkingRegion, () => _container.Resolve<SettingsView>());
            _regionManager.RegisterViewWithRegion(RegionName.WorkingRegion, () => _container.Resolve<Community>());
            _regionManager.RegisterViewWithRegion(RegionName.WorkingRegion, () => _container.Resolve<CallHistoryView>());
            _regionManager.RegisterViewWithRegion(RegionName.RightFlyoutRegion, () => _container.Resolve<BroadcastView>());
            _regionManager.RegisterViewWithRegion(RegionName.RightFlyoutRegion, () => _container.Resolve<TranscriptionView>());
            // The proxy window, a single instance, is built with the shell as the main window and
            // shows itself when the connection provider asks for proxy credentials.
            _container.Resolve<ProxyWindow>();
        }
    }
}
