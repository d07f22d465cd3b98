// Stands in for the USB arrival and removal notification of the C9UsbLibrary: the window asks Windows for the
// device interface notifications, which arrive as DEV_BROADCAST_DEVICEINTERFACE records.
using System;
using System.Runtime.InteropServices;

namespace C9UsbLibrary.Universal
{
    /// <summary>
    /// Sequential layout with Unicode strings makes the marshalled record the Windows device
    /// interface broadcast header, followed by the name as wide characters.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEV_BROADCAST_DEVICEINTERFACE
    {
        public int dbcc_size;
        public int dbcc_devicetype;
        public int dbcc_reserved;
        public Guid dbcc_classguid;
        /// <summary>
        /// ByValTStr with SizeConst 255 embeds the name inline as a fixed 255-character buffer, so
        /// Marshal.SizeOf includes it in the record size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string dbcc_name;
    }

    public static class UsbNotification
    {
        private const int DbtDevtypDeviceinterface = 5;
        private const int DeviceNotifyAllInterfaceClasses = 4;

        public static void RegisterUsbDeviceNotification(IntPtr windowHandle)
        {
            var filter = new DEV_BROADCAST_DEVICEINTERFACE { dbcc_devicetype = DbtDevtypDeviceinterface };
            // The size comes from the marshalled layout rather than the managed struct, so
            // dbcc_size matches the bytes written to the buffer below.
            filter.dbcc_size = Marshal.SizeOf(filter);
            IntPtr buffer = Marshal.AllocHGlobal(filter.dbcc_size);
            Marshal.StructureToPtr(filter, buffer, true);
            // Flag 4 asks for notifications from every device interface class, so the class GUID
            // in the filter does not narrow what the window receives.
            RegisterDeviceNotification(windowHandle, buffer, DeviceNotifyAllInterfaceClasses);
            Marshal.FreeHGlobal(buffer);
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr RegisterDeviceNotification(IntPtr recipient, IntPtr notificationFilter, int flags);
    }
}
