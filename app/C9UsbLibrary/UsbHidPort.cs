using C9Logging.Contracts;
using C9UsbLibrary.Events;
using System;
using System.Threading.Tasks;

namespace C9UsbLibrary
{
    /// <summary>
    /// Watches for the HID device with VendorId and ProductId and, once it is there, passes its
    /// input reports on and raises its arrival and removal. The device is looked up through
    /// SpecifiedDeviceFactory.
    /// </summary>
    public class UsbHidPort : IDisposable
    {
        private readonly ILogService _logService;
        private readonly ISpecifiedDeviceFactory _deviceFactory = new SpecifiedDeviceFactory();

        public UsbHidPort(ILogService logService)
        {
            _logService = logService;
        }

        public event EventHandler OnSpecifiedDeviceArrived;
        public event EventHandler OnSpecifiedDeviceRemoved;
        public event EventHandler OnDataSend;
        public event EventHandler<DataReceivedArgs> OnDataReceived;

        public int VendorId { get; set; }
        public int ProductId { get; set; }
        public ISpecifiedDevice SpecifiedDevice { get; private set; }

        /// <summary>
        /// The window handle would receive the device's arrival and removal notifications; the
        /// device is looked for once, after the waiter's first call.
        /// </summary>
        public Task RegisterHandleAsync(nint windowHandle, Func<int, Task> waiter)
        {
            return CheckDevicePresentAsync(waiter);
        }

        public async Task CheckDevicePresentAsync(Func<int, Task> waiter)
        {
            if (waiter != null)
            {
                await waiter(1);
            }

            if (SpecifiedDevice != null)
            {
                return;
            }

            var device = _deviceFactory.Create(VendorId, ProductId);
            if (device == null)
            {
                _logService.Trace($"USB device VID={VendorId} PID={ProductId} not found.");
                return;
            }

            SpecifiedDevice = device;
            device.DataReceived += OnDeviceDataReceived;
            device.OnDeviceRemoved += OnDeviceRemoved;
            OnSpecifiedDeviceArrived?.Invoke(this, EventArgs.Empty);
        }

        private void OnDeviceDataReceived(object sender, DataReceivedArgs args)
        {
            OnDataReceived?.Invoke(this, args);
        }

        private void OnDeviceRemoved(object sender, EventArgs e)
        {
            ReleaseDevice();
            OnSpecifiedDeviceRemoved?.Invoke(this, EventArgs.Empty);
        }

        private void ReleaseDevice()
        {
            var device = SpecifiedDevice;
            SpecifiedDevice = null;
            if (device == null)
            {
                return;
            }

            device.DataReceived -= OnDeviceDataReceived;
            device.OnDeviceRemoved -= OnDeviceRemoved;
            device.Dispose();
        }

        public void Dispose()
        {
            ReleaseDevice();
        }
    }
}
