/*
 * Bridges device-connection events to the button board: when the cloud hub reports whether any
 * device is connected, the button board service is told. The view model is then enabled and shown
 * only when no device is connected and the service allows it.
 */
#region using

using System;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Wpf.Settings;
using DrameNix.Contracts.Services;
using Prism.Ioc;

#endregion

namespace QuabeVia.Components.ButtonBoard
{
    public class Cloud9DeviceInteropService: ICloud9DeviceInteropService
    {
        private readonly IContainerProvider _containerProvider;
        private readonly Lazy<IButtonBoardViewModel> _buttonBoardViewModel;
        private readonly Lazy<IButtonBoardService>   _buttonBoardService;

        public Cloud9DeviceInteropService(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;
            // Both dependencies are resolved from the container on first use rather than at
            // construction.
            _buttonBoardViewModel = new Lazy<IButtonBoardViewModel>(()=> _containerProvider.Resolve<IButtonBoardViewModel>());
            _buttonBoardService = new Lazy<IButtonBoardService>(() => _containerProvider.Resolve<IButtonBoardService>());
        }

           
        public void CloudHubOnAnyDeviceConnected(bool anyDeviceConnection)
        {
            var buttonBoardEnabled = _buttonBoardService.Value.CloudHubConnected(anyDeviceConnection);
            _buttonBoardViewModel.Value.Enabled = (!anyDeviceConnection) & buttonBoardEnabled;
            _buttonBoardViewModel.Value.Visible = (!anyDeviceConnection) & buttonBoardEnabled;
        }
    }
}
