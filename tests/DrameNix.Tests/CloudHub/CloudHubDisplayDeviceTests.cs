/*
 * Checks that a display device opened through the gateway closes its HID device at every gateway
 * log off, including after it has been opened again.
 */
using System;
using System.Linq;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Device;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Concurrency;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.CloudHub
{
    public class CloudHubDisplayDeviceTests
    {
        [Fact]
        public void AGatewayHubReopenedAfterALogOffIsClosedAgainAtTheNextLogOff()
        {
            Action logOff = null;
            // The fake keeps the log off event as a real delegate by handling the add and remove
            // accessors, so if the device unsubscribes, later invokes no longer reach it;
            // OpenHidDevice answers 3.
            var gateway = Fake.Of<IGatewayService>((name, args) =>
            {
                if (name == "add_gatewayLogOff") logOff += (Action)args[0];
                if (name == "remove_gatewayLogOff") logOff -= (Action)args[0];
                return name == "OpenHidDevice" ? 3 : null;
            });
            var display = new CloudHubRpcDisplayDevice(Fake.Of<ILogService>(), Fake.Of<ICloudHubDeviceController>(),
                VirtualDevice.DisplayOne, Fake.Of<ITaskFactory>(), gateway);

            display.OpenAsync(null).Wait();
            logOff?.Invoke();
            display.OpenAsync(null).Wait();
            logOff?.Invoke();

            Assert.Equal(2, Fake.CallsOf(gateway).Count(c => c.Name == "CloseHidDevice"));
        }
    }
}
