/*
 * Implements IVirtualCloudHubService by showing a VirtualCloudHubView window and routing device
 * packets into two VirtualCloudHubPage objects. Init must supply the ICloudHubService before
 * TryInitializeDevice, PressButton or closing, since all of them call through it. PageOne and
 * PageTwo exist only after the first TryInitializeDevice, and every SendToDevice overload selects
 * a page and writes into its Rows or Banner. Rows are replaced with new display objects when the
 * slot holds the wrong kind, using the dispatcher because Rows belongs to the UI. Most connection,
 * keep-alive, USB and firmware members are empty or return fixed values.
 */
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.Settings.CloudHub;
using QuabeVia.Components.Settings.FunctionKeys;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class VirtualCloudHubService : BindableBase, IVirtualCloudHubService
    {
        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// A fixed string; this class never reads a version from anywhere.
        /// </summary>
        public string FirmwareVersion => "0.0.0.0";

        public VirtualCloudHubService(
            IVirtualCloudHubView virtualCloudHubView,
            IDispatcherProvider dispatcherProvider,
            ICloudHubSettingsViewModel viewModel,
            IFunctionKeySettingsViewModel fkeyViewModel,
            ICloudHubVersionMismatchSettingsViewModel cloudHubVersionMismatchSettingsViewModel)
        {
            this._virtualCloudHubView = virtualCloudHubView;
            this._dispatcherProvider = dispatcherProvider;
            this._viewModel = viewModel;
            this._fkeyViewModel = fkeyViewModel;
            this._cloudHubVersionMismatchSettingsViewModel = cloudHubVersionMismatchSettingsViewModel;
            // Closing through this command marks the service disconnected and hands it back to
            // CloudHubService.
            this.CloseCommand = new DelegateCommand(this.CloseVirtualCloudHub);
        }

        public void Init(ICloudHubService cloudHubService)
        {
            this.CloudHubService = cloudHubService;
        }

        private void CloseVirtualCloudHub()
        {
            this.IsConnected = false;
            // IsConnected is cleared before DisconnectDevice runs, so that call already sees the
            // service as disconnected.
            this.CloudHubService.DisconnectDevice(this);
        }

        public void SendToDevice(VirtualDevice device, BlankRowPacket packet)
        {
            VirtualCloudHubPage targetPage = GetTargetPage(device);
            // Row numbers are 1-based; TrySetRowPacket turns row 1 into index 0.
            this.TrySetRowPacket(packet, targetPage, packet.Row);
        }

        public void SendToDevice(LedUsbPacket packet)
        {
            // LED and mic packets skip the pages and go straight onto the window's view model.
            this._virtualCloudHubView.ViewModel.Leds = packet;
        }

        public void ResetInternalAmp(RegistrationUsbPacket packet)
        {
        }

        public void ToggleMic(RegistrationUsbPacket micPacket)
        {
            this._virtualCloudHubView.ViewModel.MicLight = micPacket;
        }

        /// <summary>
        /// Callers receive null instead of a task.
        /// </summary>
        public Task TryConnectOrDisconnectDevice(bool connect, bool onLogin)
        {
            return null;
        }

        public void OnLogOff()
        {
        }

        public void CloseOnLogOff()
        {
        }

        public void PressButton(ButtonType buttonType, bool pressed, uint index)
        {
            // The press is deferred to the hub's queue, so CloudHubService.PressButton runs when
            // the queue processes it, not inside this call.
            this.CloudHubService.QueueService.Queue.Enqueue(() =>
            {
                this.CloudHubService.PressButton(this, buttonType, pressed, index);
            });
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

        public async Task UpgradeFirmwareFromViewModel()
        {
        }

        /// <summary>
        /// On the first call this casts the view to the concrete window, initializes its view
        /// model, shows it and creates both pages with page indexes 0 and 1. Later calls only make
        /// the existing window visible and focus it, and every call marks the device connected and
        /// updates the settings view models.
        /// </summary>
        public async Task TryInitializeDevice()
        {
            if (this._virtualCloudHubWindow == null)
            {
                this._virtualCloudHubWindow = (VirtualCloudHubView)this._virtualCloudHubView;
                this._virtualCloudHubView.ViewModel.Init(this);
                this._virtualCloudHubWindow.Show();

                this.PageOne = new VirtualCloudHubPage(this, this.CloudHubService, 0);
                this.PageTwo = new VirtualCloudHubPage(this, this.CloudHubService, 1);
            }
            else
            {
                this._virtualCloudHubWindow.Visibility = Visibility.Visible;
                this._virtualCloudHubWindow.Focus();
            }

            this.IsConnected = true;
            // Registers this service as a connected device without retrying, then turns on the
            // CloudHub settings and function-key state and hides the version-mismatch settings.
            this.CloudHubService.ConnectDevice(this, CloudHubDeviceConnectMode.DoNotRetryForManualConnect);
            this._viewModel.Enabled = true;
            this._viewModel.Visible = true;
            this._fkeyViewModel.CloudHubOn = true;
            this._cloudHubVersionMismatchSettingsViewModel.Enabled = false;
            this._cloudHubVersionMismatchSettingsViewModel.Visible = false;
            this._cloudHubVersionMismatchSettingsViewModel.DeviceController = this;
        }

        public bool CanSetupDevices => false;

        public bool CanEnableKeepAlive => false;

        public IEnumerable<ICloudHubDisplayDevice> GetDisplayDevices()
        {
            yield break;
        }

        public ICloudHubIODevice GetIODevice() => null;

        public VirtualCloudHubPage PageOne
        {
            get => this._pageOne;
            set => SetProperty(ref this._pageOne, value);
        }

        public VirtualCloudHubPage PageTwo
        {
            get => this._pageTwo;
            set => SetProperty(ref this._pageTwo, value);
        }

        public ICloudHubService CloudHubService { get; private set; }

        /// <summary>
        /// Reading Devices always throws NotSupportedException.
        /// </summary>
        public IList<ICloudHubDevice> Devices => throw new NotSupportedException();

        public bool IsConnected { get; private set; }

        public void SendToDevice(VirtualDevice device, ButtonUsbPacket packet)
        {
            VirtualCloudHubPage targetPage = GetTargetPage(device);
            this.TrySetDuoRowPacket(packet, targetPage, packet.ButtonNumber);
        }

        /// <summary>
        /// Buttons 1 to 8 fill the left side of rows 0 to 7 and buttons 9 to 16 fill the right
        /// side; for example button 11 gives row index 2 on the right.
        /// </summary>
        private void TrySetDuoRowPacket(object packet, VirtualCloudHubPage targetPage, int buttonNumber)
        {
            //First 8 go on left dial top to bottom, Buttons 9 through 16 go on right dial top to bottom
            int rowIndex = buttonNumber <= 8 ? buttonNumber - 1 : buttonNumber - 9;
            // A slot that holds another display kind gives null here and is replaced, so a row
            // switches to a duo display when a button packet arrives.
            VirtualCloudHubRowDuoDisplay duoDisplay = targetPage.Rows[rowIndex] as VirtualCloudHubRowDuoDisplay;
            if (duoDisplay is null)
            {
                //Prevent null reference
                duoDisplay = new VirtualCloudHubRowDuoDisplay(rowIndex);
                // Invoke waits, so the new display is in Rows before its data is set below.
                this._dispatcherProvider.Dispatcher.Invoke(() =>
                {
                    targetPage.Rows[rowIndex] = duoDisplay;
                });
            }

            if (buttonNumber <= 8)
            {
                duoDisplay.DataLeft = packet;
            }
            else
            {
                duoDisplay.DataRight = packet;
            }
        }

        /// <summary>
        /// Any device other than PageOne maps to PageTwo, and the result is null before
        /// TryInitializeDevice has created the pages.
        /// </summary>
        private VirtualCloudHubPage GetTargetPage(VirtualDevice device)
        {
            VirtualCloudHubPage virtualCloudHubPage = null;
            if (device == VirtualDevice.PageOne)
            {
                virtualCloudHubPage = this.PageOne;
            }
            else
            {
                virtualCloudHubPage = this.PageTwo;
            }

            return virtualCloudHubPage;
        }

        public void SendToDevice(VirtualDevice device, ButtonSimpleUsbPacket packet)
        {
            VirtualCloudHubPage targetPage = GetTargetPage(device);
            this.TrySetDuoRowPacket(packet, targetPage, packet.ButtonNumber);
        }

        public void SendToDevice(VirtualDevice device, HistoryButtonUsbPacket packet)
        {
            VirtualCloudHubPage targetPage = GetTargetPage(device);
            this.TrySetDuoRowPacket(packet, targetPage, packet.ButtonNumber);
        }

        public void SendToDevice(VirtualDevice device, RemoveButtonPacket packet)
        {
            VirtualCloudHubPage targetPage = GetTargetPage(device);
            this.TrySetDuoRowPacket(packet, targetPage, packet.ButtonNumber);
        }

        /// <summary>
        /// Unlike GetTargetPage, this ignores devices other than PageOne and PageTwo.
        /// </summary>
        public void SendToDevice(VirtualDevice device, PageUsbPacket packet)
        {
            if (device == VirtualDevice.PageOne)
            {
                this.PageOne.Data = packet;
            }
            else if (device == VirtualDevice.PageTwo)
            {
                this.PageTwo.Data = packet;
            }
        }

        public void SendToDevice(VirtualDevice device, SimpleCallWellUsbPacket packet)
        {
            VirtualCloudHubPage targetPage = GetTargetPage(device);
            this.TrySetRowPacket(packet, targetPage, packet.Row);
        }

        public void SendToDevice(VirtualDevice device, RowUsbPacket packet)
        {
            VirtualCloudHubPage targetPage = GetTargetPage(device);
            this.TrySetRowPacket(packet, targetPage, packet.Row);
        }

        public void SendToDevice(VirtualDevice device, VolumeUsbPacket packet)
        {
            VirtualCloudHubPage targetPage = GetTargetPage(device);
            this.TrySetRowPacket(packet, targetPage, packet.Row);
        }
        public void SendToDevice(VirtualDevice device, BannerUsbPacket packet)
        {
            VirtualCloudHubPage targetPage = GetTargetPage(device);
            this.TrySetBannerPacket(packet, targetPage);
        }

        private void TrySetRowPacket(object packet, VirtualCloudHubPage targetPage, int rowNumber)
        {
            // A slot holding any other kind, such as a duo display, is replaced by a plain row
            // display.
            IVirtualCloudHubDisplay display = targetPage.Rows[rowNumber - 1];
            if (display is not VirtualCloudHubRowDisplay)
            {
                display = new VirtualCloudHubRowDisplay(rowNumber - 1);
                // BeginInvoke does not wait, so Data is set on the new display first and the
                // display appears in Rows later on the UI thread.
                this._dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    targetPage.Rows[rowNumber - 1] = display;
                }));
            }

            ((VirtualCloudHubRowDisplay)display).Data = packet;
        }

        /// <summary>
        /// A banner with null or empty Info clears the page's Banner; the assignment happens on the
        /// UI thread.
        /// </summary>
        private void TrySetBannerPacket(object packet, VirtualCloudHubPage targetPage)
        {
            this._dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (packet is BannerUsbPacket banner)
                {
                    if (string.IsNullOrEmpty(banner.Info))
                    {
                        targetPage.Banner = null;
                    }
                    else
                    {
                        targetPage.Banner = banner;
                    }
                }
            }));
        }

        #region Private Members
        private readonly IVirtualCloudHubView _virtualCloudHubView;
        private readonly IDispatcherProvider _dispatcherProvider;
        /// <summary>
        /// Concrete window for the injected view; it stays null until the first TryInitializeDevice
        /// and marks whether the window was already created.
        /// </summary>
        private VirtualCloudHubView _virtualCloudHubWindow;
        private VirtualCloudHubPage _pageOne;
        private VirtualCloudHubPage _pageTwo;
        private bool _keepAlive;
        private readonly ICloudHubSettingsViewModel _viewModel;
        private readonly IFunctionKeySettingsViewModel _fkeyViewModel;
        private readonly ICloudHubVersionMismatchSettingsViewModel _cloudHubVersionMismatchSettingsViewModel;
        #endregion
    }
}
