/*
 * Checks how a CloudDialToneBoxOnConnection counts itself and reports the device it uses. It also
 * checks that AsReleaseBoxOnConnection returns a separate, inactive release leg and leaves the
 * original leg in Box mode.
 */
using System.Collections.Generic;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using DrameNix.Common.DialPadState;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.CloudDialTone
{
    public class BoxOnConnectionTests
    {
        /// <summary>
        /// A minimal underlying line with the fixed ref CDT_7_1, which is always ready for the call
        /// well.
        /// </summary>
        private sealed class Line : IConnectionUnderlying
        {
            public string C9RefNum => "CDT_7_1";
            public CallType CallType => CallType.CloudDialTone;
            public bool GetIsReadyForCallWell() => true;
        }

        [Fact]
        public void BoxOnLegHoldsItsDeviceAndItsReleaseCopyHoldsNothing()
        {
            var leg = new CloudDialToneBoxOnConnection(new Line(), AudioDeviceTarget.Mic, CloudDialToneBoxedOnInvokeMode.Box);
            var boxOn = new[] { CallType.BoxOnCloudDialTone };

            Assert.True(leg.IsActive);
            Assert.Equal(1, leg.CountConnection(boxOn));
            Assert.Equal(new[] { new KeyValuePair<AudioDeviceTarget, CallType>(AudioDeviceTarget.Mic, CallType.BoxOnCloudDialTone) }, leg.GetUsedDevices());
            // An excluded id, another call type or a device outside the list is not counted.
            Assert.Equal(0, leg.CountConnection(boxOn, new List<string> { "CDT_7_1" }));
            Assert.Equal(0, leg.CountConnection(new[] { CallType.CloudDialTone }));
            // The leg is on the Mic, so a device filter of LeftHandset excludes it.
            Assert.Equal(0, leg.CountConnection(new List<string>(), CallType.BoxOnCloudDialTone, new List<AudioDeviceTarget> { AudioDeviceTarget.LeftHandset }));

            var release = leg.AsReleaseBoxOnConnection(leg.Underlying, AudioDeviceTarget.Mic);

            Assert.Equal(CloudDialToneBoxedOnInvokeMode.Release, release.InvokeMode);
            Assert.False(release.IsActive);
            Assert.Equal(0, release.CountConnection(boxOn));
            Assert.Empty(release.GetUsedDevices());
            // The original leg keeps Box mode, so the release is a new object and not a change to
            // the leg.
            Assert.Equal(CloudDialToneBoxedOnInvokeMode.Box, leg.InvokeMode);
        }
    }
}
