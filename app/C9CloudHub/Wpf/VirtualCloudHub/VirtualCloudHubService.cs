/*
 * Stands in for a hardware hub controller by showing device output in a WPF window. Packets from
 * the hub service are routed to one of two page view models, and button presses from the window
 * are queued back to the hub service. TryInitializeDevice must run before any SendToDevice
 * overload, since it creates the window and both pages those overloads write into. Hardware-only
 * members such as keep-alive, USB notifications, firmware upgrade and device setup do nothing,
 * return empty or false results, or throw.
 */
using C9CloudHub.Contracts;
using static C9CloudHub.Contracts.CloudHubSettings;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.ButtonBoard.CloudHub;
using QuabeVia.Components.Settings.CloudHub;
using QuabeVia.Components.Settings.FunctionKeys;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace C9CloudHub.Wpf.VirtualCloudHub
{
    public class VirtualCloudHubService : BindableBase, IVirtualCloudHubService
    {
        private readonly IVirtualCloudHubView _virtualCloudHubView;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ICloudHubSettingsViewModel _viewModel;
        private readonly IFunctionKeySettingsViewModel _fkeyViewModel;
        private readonly ICloudHubVersionMismatchSettingsViewModel _cloudHubVersionMismatchSettingsViewModel;

        /// <summary>
        /// Stays null until the first TryInitializeDevice. Once set, later calls only re-show the
        /// existing window.
        /// </summary>
        private VirtualCloudHubView _virtualCloudHubWindow;

        private IVirtualCloudHubPage _pageOne;
        private IVirtualCloudHubPage _pageTwo;

        public ICommand CloseCommand { get; set;  }

        public string FirmwareVersion => "0.0.0.0";


        public VirtualCloudHubService(
            ICloudHubService cloudHubService,
            IVirtualCloudHubView virtualCloudHubView,
            IDispatcherProvider dispatcherProvider,
            ICloudHubSettingsViewModel viewModel,
            IFunctionKeySettingsViewModel fkeyViewModel,
            ICloudHubVersionMismatchSettingsViewModel cloudHubVersionMismatchSettingsViewModel
        ) {
            _virtualCloudHubView = virtualCloudHubView;
            _dispatcherProvider = dispatcherProvider;
            _viewModel = viewModel;
            _fkeyViewModel = fkeyViewModel;
            _cloudHubVersionMismatchSettingsViewModel = cloudHubVersionMismatchSettingsViewModel;
            CloseCommand = new DelegateCommand(CloseVirtualCloudHub);
            CloudHubService = cloudHubService;
        }

        /// <summary>
        /// Clears the connected flag and detaches this controller from the hub service. The window
        /// itself is not hidden here.
        /// </summary>
        private void CloseVirtualCloudHub()
        {
            IsConnected = false;
            CloudHubService.DisconnectDevice(this);
        }

        /// <summary>
        /// A blank row takes the same single-row path as row packets, addressed by its 1-based Row.
        /// </summary>
        public void SendToDevice(VirtualDevice device, BlankRowPacket packet)
        {
            var targetPage = GetTargetPage(device);
            TrySetRowPacket(packet, targetPage, packet.Row);
        }

        public void SendToDevice(LedUsbPacket packet)
        {
            // LED state applies to the whole device, so it goes straight to the view model rather
            // than to a page.
            _virtualCloudHubView.ViewModel.Leds = packet;
        }

        public void ResetInternalAmp(RegistrationUsbPacket packet)
        {
        }

        public void SetMicLed()
        {
            // The mic LED is on only when the mic is on, not muted and not holding. Any other
            // combination turns it off.
            var regCode = CloudHubService.Storage.MicOn && !CloudHubService.Storage.MicMuted && !CloudHubService.Storage.MicHolding
                 ? RegistrationCommandCodes.MicLedOn : RegistrationCommandCodes.MicLedOff;

            var packet = new RegistrationUsbPacket(DeviceComponent.COMPONENT_COMMAND_INTERFACE, regCode);

            _virtualCloudHubView.ViewModel.MicLight = packet;
        }


        public Task TryConnectOrDisconnectDevice(bool connect, bool onLogin) => null;

        public void OnLogOff()
        {

        }

        public void CloseOnLogOff()
        {

        }

        public void PressButton(ButtonType buttonType, bool pressed, uint index)
        {
            // The press is enqueued on the hub service's queue instead of being handled on the
            // caller's stack, so it runs in order with other queued work.
            CloudHubService.QueueService.Queue.Enqueue(() => 
                    CloudHubService.PressButton(this, buttonType, pressed, index));
        }

        public void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            
        }

        public void ParseMessages(ref IntPtr hwnd, ref int msg, ref IntPtr wparam, ref IntPtr lparam, ref bool handled)
        {
            
        }

        public void SendKeepAlive()
        {

        }

        public void ToggleKeepAlive(bool enable, int timeSpanInSeconds)
        {

        }

        public Task<bool> UpgradeFirmwareFromViewModel()
        {
            return Task.FromResult(false);
        }

        public async Task TryInitializeDevice()
        {
            // The first call casts the injected view to the concrete window, initialises its view
            // model with this controller, shows it, and then creates both pages.
            if (_virtualCloudHubWindow == null)
            {
                _virtualCloudHubWindow = (VirtualCloudHubView) _virtualCloudHubView;
                _virtualCloudHubView.ViewModel.Init(this);
                _virtualCloudHubWindow.Show();
                PageOne = new VirtualCloudHubPage(this, CloudHubService, 0);
                PageTwo = new VirtualCloudHubPage(this, CloudHubService, 1);
            }
            else
            {
                // Later calls just make the existing window visible and focus it, keeping both
                // pages and their current content.
                _virtualCloudHubWindow.Visibility = Visibility.Visible;
                _virtualCloudHubWindow.Focus();
            }

            // Runs on every call, so each re-open reconnects this controller with the hub service.
            IsConnected = true;
            CloudHubService.ConnectDevice(this, CloudHubDeviceConnectMode.Standard);

            // While the virtual hub is active, the hardware hub settings are disabled and hidden,
            // and the function-key settings are told a hub is on.
            _viewModel.Enabled = false;
            _viewModel.Visible = false;

            _fkeyViewModel.CloudHubOn = true;

            _cloudHubVersionMismatchSettingsViewModel.Enabled = false;
            _cloudHubVersionMismatchSettingsViewModel.Visible = false;
            // The version-mismatch settings are pointed at this virtual controller.
            _cloudHubVersionMismatchSettingsViewModel.DeviceController = this;

        }

        public bool CanSetupDevices => false;

        public bool CanEnableKeepAlive => false;

        public IEnumerable<ICloudHubDisplayDevice> GetDisplayDevices()
        {
            // Returns an empty sequence, not null.
            yield break;
        }

        public ICloudHubIODevice GetIODevice() => null;

        public IVirtualCloudHubPage PageOne
        {
            get => _pageOne;
            // Prism's SetProperty raises PropertyChanged only when the reference actually changes.
            set => SetProperty(ref _pageOne, value, nameof(PageOne));
        }

        public IVirtualCloudHubPage PageTwo
        {
            get => _pageTwo;
            set => SetProperty(ref _pageTwo, value, nameof(PageTwo));
        }

        public ICloudHubService CloudHubService { get; private set; }
        /// <summary>
        /// Any read of Devices throws.
        /// </summary>
        public IList<ICloudHubDevice> Devices => throw new NotSupportedException();
        public bool IsConnected { get; private set; }

        public void SendToDevice(VirtualDevice device, ButtonUsbPacket packet)
        {
            var targetPage = GetTargetPage(device);
            TrySetDuoRowPacket(packet, targetPage, packet.ButtonNumber);
        }

        /// <summary>
        /// Button numbers 1–8 fill the left half of row n−1, and 9–16 fill the right half of row
        /// n−9. For example, button 3 goes to Rows[2] left and button 11 to Rows[2] right. If the
        /// slot does not hold a duo display, a new one replaces it.
        /// </summary>
        private void TrySetDuoRowPacket(object packet, IVirtualCloudHubPage targetPage,  int buttonNumber)
        {
            var rowIndex = buttonNumber <= 8 ? buttonNumber - 1 : buttonNumber - 9;

            var targetRow = targetPage.Rows[rowIndex] as VirtualCloudHubRowDuoDisplay;
            if (targetRow != null)
            {
                if (buttonNumber <= 8)
                    targetRow.DataLeft = packet;
                else
                    targetRow.DataRight = packet;
            }
            else
            {
                ///this is not on main dispatcher, so need to do this
                var duoDisplay = new VirtualCloudHubRowDuoDisplay(rowIndex);
                // Invoke blocks until the UI thread has stored the new duo display, and only then
                // is the packet assigned. The other half of the replaced slot is not carried over.
                _dispatcherProvider.Dispatcher.Invoke(() => targetPage.Rows[rowIndex] = duoDisplay);
                if (buttonNumber <= 8)
                    duoDisplay.DataLeft = packet;
                else
                    duoDisplay.DataRight = packet;
            }
        }

        private IVirtualCloudHubPage GetTargetPage(VirtualDevice device)
        {
            IVirtualCloudHubPage targetPage = null;
            // Every value other than VirtualDevice.DisplayOne maps to page two.
            if (device == VirtualDevice.DisplayOne)
                targetPage = PageOne;
            else
                targetPage = PageTwo;
            return targetPage;
        }

        public void SendToDevice(VirtualDevice device, ButtonSimpleUsbPacket packet)
        {
            var targetPage = GetTargetPage(device);
            TrySetDuoRowPacket(packet, targetPage, packet.ButtonNumber);
        }

        public void SendToDevice(VirtualDevice device, HistoryButtonUsbPacket packet)
        {
            var targetPage = GetTargetPage(device);
            TrySetDuoRowPacket(packet, targetPage, packet.ButtonNumber);
        }

        /// <summary>
        /// A removal packet targets the same half-row as the button it removes, replacing whatever
        /// packet was there.
        /// </summary>
        public void SendToDevice(VirtualDevice device, RemoveButtonPacket packet)
        {
            var targetPage = GetTargetPage(device);
            TrySetDuoRowPacket(packet, targetPage, packet.ButtonNumber);
        }

        public void SendToDevice(VirtualDevice device, PageUsbPacket packet)
        {
            // Unlike GetTargetPage, device values other than DisplayOne and DisplayTwo are ignored
            // here rather than sent to page two.
            if (device == VirtualDevice.DisplayOne)
                PageOne.Data = packet;
            else if (device == VirtualDevice.DisplayTwo)
                PageTwo.Data = packet;
        }

        public void SendToDevice(VirtualDevice device, SimpleCallWellUsbPacket packet)
        {
            var targetPage = GetTargetPage(device);
            TrySetRowPacket(packet, targetPage, packet.Row);
        }

        public void SendToDevice(VirtualDevice device, RowUsbPacket packet)
        {
            var targetPage = GetTargetPage(device);
            TrySetRowPacket(packet, targetPage, packet.Row);
        }

        public void SendToDevice(VirtualDevice device, VolumeUsbPacket packet)
        {
            var targetPage = GetTargetPage(device);
            TrySetRowPacket(packet, targetPage, packet.Row);
        }

        public void SendToDevice(VirtualDevice device, BannerUsbPacket packet)
        {
            var targetPage = GetTargetPage(device);
            TrySetBannerPacket(packet, targetPage);
        }

        /// <summary>
        /// rowNumber is 1-based, so row 1 maps to Rows[0]. If the slot holds anything but a
        /// single-row display, such as a duo, a new display is created and queued into the
        /// collection asynchronously with BeginInvoke. The packet is set on that object right away,
        /// so the data is already present when the swap appears.
        /// </summary>
        private void TrySetRowPacket(object packet, IVirtualCloudHubPage targetPage, int rowNumber)
        {
            var row = targetPage.Rows[rowNumber - 1];

            if (!(row is VirtualCloudHubRowDisplay))
            {
                row = new VirtualCloudHubRowDisplay(rowNumber - 1);
                _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() => targetPage.Rows[rowNumber - 1] = row));
            }

            ((VirtualCloudHubRowDisplay) row).Data = packet;
        }

        /// <summary>
        /// The whole update runs asynchronously on the UI thread. The as-cast yields null for any
        /// packet that is not a BannerUsbPacket, and the ValueType check passes only for a non-null
        /// boxed value.
        /// </summary>
        private void TrySetBannerPacket(object packet, IVirtualCloudHubPage targetPage)
        {
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                var bannerPacket = packet as BannerUsbPacket?;
                if (bannerPacket is ValueType)
                {
                    var usbPacket = (BannerUsbPacket)packet;
                    // A null or empty Info clears the banner instead of showing an empty one.
                    if (!string.IsNullOrEmpty(usbPacket.Info))
                        targetPage.Banner = usbPacket;
                    else 
                        targetPage.Banner = null;
                }
                    
            }));
        }
    }
}
