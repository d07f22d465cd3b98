using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Device;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Device;
using Prism.Events;
using Xunit;

namespace DrameNix.Tests.CloudHub
{
    public class CloudHubFirmwareHexTests
    {
        /// <summary>Every service answers with defaults; the firmware source names the hex file and the device is the IO unit.</summary>
        public class Fake : DispatchProxy
        {
            public static string HexFile;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                if (method.Name == "GetMainCpuHexFile") return HexFile;
                if (method.Name == "get_Device") return VirtualDevice.IO;
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        private static object Proxy(Type type) =>
            typeof(DispatchProxy).GetMethods().Single(m => m.Name == "Create" && m.GetGenericArguments().Length == 2)
                .MakeGenericMethod(type, typeof(Fake)).Invoke(null, null);

        /// <summary>The write packets the controller builds for the IO unit from the given hex file.</summary>
        private static byte[][] WritePackets(string hexFile)
        {
            Fake.HexFile = hexFile;
            var ctor = typeof(CloudHubDeviceController).GetConstructors().Single();
            var controller = ctor.Invoke(ctor.GetParameters()
                .Select(p => p.ParameterType == typeof(IEventAggregator) ? new EventAggregator()
                    : p.Name == "gatewayService" ? null // only the RPC controller talks to the gateway
                    : Proxy(p.ParameterType)).ToArray());
            var build = typeof(CloudHubDeviceController).GetMethod("BuildWritePackets", BindingFlags.Instance | BindingFlags.NonPublic);
            var packets = (IEnumerable)build.Invoke(controller, new[] { Proxy(typeof(ICloudHubDevice)) });
            return packets.Cast<BootloaderUsbPacket>().Select(p => p.ToBytes().ToArray()).ToArray();
        }

        private static string Hex(params string[] lines)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".hex");
            File.WriteAllLines(file, lines);
            return file;
        }

        /// <summary>A data record of 16 bytes of 0xAA at the given offset, with its checksum.</summary>
        private static string Record(int offset)
        {
            var sum = 0x10 + (offset >> 8) + (offset & 0xFF) + 16 * 0xAA;
            return $":10{offset:X4}00" + string.Concat(Enumerable.Repeat("AA", 16)) + ((byte)-sum).ToString("X2");
        }

        [Fact]
        public void TheMainCpuImageGoesOutAsChecksummedBulkWritesAtItsLinearAddresses()
        {
            // Upper address 0x0800, then 4 bytes at 0x0000 and 2 bytes at 0x0006: the gap of two is filled with 0xFF.
            var write = Assert.Single(WritePackets(Hex(":020000040800F2", ":0400000001020304F2", ":020006000506ED", ":00000001FF")));

            Assert.Equal(new byte[] { 13, (byte)CloudHubSettings.BtldrCmd.BTLDR_CMD_WRITE_BULK, 0, 0 }, write.Take(4));
            // Address 0x08000000 little-endian, 8 bytes (+1), the data, then the checksum that zeroes the low byte of the sum.
            var data = write.Skip(4).Take(14).ToArray();
            Assert.Equal(new byte[] { 0, 0, 0, 8, 9, 1, 2, 3, 4, 0xFF, 0xFF, 5, 6 }, data.Take(13));
            Assert.Equal(0, data.Sum(b => b) & 0xFF);
        }

        [Fact]
        public void AnImageLargerThanOnePacketIsSplitInto48ByteWritesAndAMissingFileGivesNone()
        {
            var packets = WritePackets(Hex(Record(0), Record(16), Record(32), Record(48), ":00000001FF"));

            Assert.Equal(2, packets.Length);
            Assert.Equal(49, packets[0][8]);
            Assert.Equal(new byte[] { 48, 0, 0, 0, 17 }, packets[1].Skip(4).Take(5));
            Assert.Empty(WritePackets(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".hex")));
        }
    }
}
