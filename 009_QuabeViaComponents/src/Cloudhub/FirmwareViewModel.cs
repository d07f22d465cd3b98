/*
 * Lets a cloud hub firmware service call back into the login flow. Init hands this instance to the
 * service as its ICloudHubFirmwareAware target. Complete then queues login manager initialization
 * and navigation of the main region to Login onto the dispatcher captured at construction.
 */
namespace QuabeVia.Components.Cloudhub
{
    using DrameNix.Common;
    using DrameNix.Common.DialPadState.CloudHub;
    using QuabeVia.Components.Authentication.LoginServices;
    using Prism.Mvvm;
    using Prism.Regions;
    using System;
    using System.Windows.Threading;

    public class FirmwareViewModel : BindableBase, ICloudHubFirmwareAware
    {
        private readonly IRegionManager _regionManager;
        private readonly ILoginManager _loginManager;

        private Dispatcher _dispatcher;

        public FirmwareViewModel(ICloudHubFirmwareService cloudHubFirmwareService, IRegionManager regionManager, ILoginManager loginManager)
        {
            CloudHubFirmwareService = cloudHubFirmwareService;
            _regionManager = regionManager;
            _loginManager = loginManager;

            // CurrentDispatcher belongs to the constructing thread, so construct this on the UI
            // thread if Complete is to reach the UI.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public ICloudHubFirmwareService CloudHubFirmwareService { get; }

        public async System.Threading.Tasks.Task Init()
        {
            await CloudHubFirmwareService.Init(this);
        }

        public void Complete()
        {
            // BeginInvoke only queues the action, so Complete returns at once and may be called
            // from any thread.
            _dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        // The login manager is initialized before the navigation request, inside
                        // the same queued action.
                        _loginManager.Initialize();

                        _regionManager.RequestNavigate(RegionName.MainRegion, new Uri("Login", UriKind.Relative));
                    }));

        }
    }
}
