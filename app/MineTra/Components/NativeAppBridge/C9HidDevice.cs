/*
 * Exposes native HID functions through one lazily created shared instance. The private constructor
 * writes an event-callback struct and a data-callback struct into unmanaged blocks, then calls
 * InitHid. The event block is passed to StartStopHidEvent, and the data block is passed to
 * StartReadingHidDevice. Native code calls back into EventCallback and DataCallback, which raise
 * OnEvent and OnData. Open and Close return the native result when it is nonnegative and the
 * negated last error otherwise. Dispose clears screens, closes all devices and uninitialises the
 * native side before freeing both blocks.
 */
using System;
using System.Runtime.InteropServices;

namespace MineTra.Components.NativeAppBridge
{
    public class C9HidDevice : IDisposable
    {
        /// <summary>
        /// Backing field for Instance; set on first access.
        /// </summary>
        private static C9HidDevice _instance;
        public static C9HidDevice Instance
        {
            get
            {
                // The first Instance access runs the constructor, and with it InitHid; later
                // accesses return the same object.
                if (_instance == null)
                {
                    _instance = new C9HidDevice();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The values run from 0 to 11 in declaration order. For example, C9HidErrorNoDevice is 4,
        /// so a last error of 4 makes Open return -4.
        /// </summary>
        public enum C9HidError
        {
            C9HidSuccess = 0, // 成功 
            C9HidErrorIO, // IO错误 
            C9HidErrorInvalidParam, // 无效参数 
            C9HidErrorAccess, // 无法访问设备 
            C9HidErrorNoDevice, // 设备不存在 
            C9HidErrorNotFound, // 没有发现指定的设备 
            C9HidErrorBusy, // 设备不可用，可能正在使用 
            C9HidErrorTimeout, // 操作超时 
            C9HidErrorNoMem, // 没有足够内存 
            C9HidErrorPreCondition, // 前置条件未满足 
            C9HidErrorInternal, // 内部错误 
            C9HidErrorUnknown, // 未知错误 
        }
        /// <summary>
        /// Values are 0, 1 and 2 in declaration order; the event callback passes them through
        /// unchanged to OnEvent.
        /// </summary>
        public enum C9HidEventType
        {
            DeviceArrive,
            DeviceLeft,
            DeviceFailure
        }
        /// <summary>
        /// Holds a single function pointer. The self argument supplied by native code is ignored by
        /// EventCallback.
        /// </summary>
        private struct HidEventCallback
        {
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            public delegate void DelegateEventCallback(IntPtr self, C9HidEventType type, uint pid, uint vid);
            /// device event callback  
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DelegateEventCallback EventCallback;

        }

        /// <summary>
        /// SizeParamIndex = 3 makes the marshaller read the array length from the length parameter,
        /// so data holds exactly length bytes.
        /// </summary>
        private struct HidDataCallback
        {
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            public delegate void DelegateDataCallback(IntPtr self, int index, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] byte[] data, UInt32 length);
            /// when read data, call this function
            [MarshalAs(UnmanagedType.FunctionPtr)]
            public DelegateDataCallback DataCallback;
        }

        /// <summary>
        /// These structs keep the callback delegates referenced by this object while their pointers
        /// live in the unmanaged blocks.
        /// </summary>
        private HidEventCallback _eventDelegate;
        private HidDataCallback _dataDelegate;

        /// <summary>
        /// Unmanaged blocks that StartStopEvent and StartReading pass to native code; zero after
        /// Dispose frees them.
        /// </summary>
        private IntPtr _eventCallback = IntPtr.Zero;
        private IntPtr _dataCallback = IntPtr.Zero;
        private const String DllName = "NativeAppBridge";

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void InitHid();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void UninitHid();

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool StartStopHidEvent([MarshalAs(UnmanagedType.I1)] bool start, IntPtr listener);
        /// <summary>
        /// Returns a device number, or a negative value on failure, as tested in Open.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int OpenHidDevice(UInt32 pid, UInt32 vid);
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int CloseHidDevice(int device);
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void CloseAllHidDevices();
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool StartStopHidKeepAlive([MarshalAs(UnmanagedType.I1)] bool start, int device, int intervalSec);
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool StartReadingHidDevice(int device, IntPtr listener);
        /// <summary>
        /// SizeParamIndex = 2 ties the marshalled array length to data_size; UIntPtr matches the
        /// native pointer-sized count.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool WriteHidData(int device, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] byte[] raw_data, UIntPtr data_size);
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern void CleanHidScreens();
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        private static extern int GetLastHidError();


        /// <summary>
        /// Both blocks are filled before InitHid is called.
        /// </summary>
        private C9HidDevice()
        {
            _eventCallback = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(HidEventCallback)));
            _eventDelegate.EventCallback = EventCallback;
            Marshal.StructureToPtr(_eventDelegate, _eventCallback, false);

            _dataCallback = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(HidDataCallback)));
            _dataDelegate.DataCallback = DataCallback;
            Marshal.StructureToPtr(_dataDelegate, _dataCallback, false);
            InitHid();
        }

        public void Dispose()
        {
            // Screens are cleared and devices closed while the native layer is still initialised;
            // only then does UninitHid run and the callback blocks get freed.
            CleanHidScreens();
            CloseAllHidDevices();
            UninitHid();
            if (_eventCallback != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_eventCallback);
                _eventCallback = IntPtr.Zero;
            }
            if (_dataCallback != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_dataCallback);
                _dataCallback = IntPtr.Zero;
            }
        }

        public delegate void HIDEventHandler(C9HidEventType eventType, UInt32 pid, UInt32 vid);
        public delegate void HIDDataHandler(int index, byte[] data);
        public event HIDEventHandler OnEvent;
        public event HIDDataHandler OnData;

        /// <summary>
        /// For example, a native result of 2 is returned as 2. A result of -1 with a last error of
        /// 7 returns -7, the value of C9HidErrorTimeout.
        /// </summary>
        public int Open(UInt32 pid, UInt32 vid)
        {
            int device = OpenHidDevice(pid, vid);
            if (device < 0)
            {
                return -GetLastHidError();
            }
            return device;
        }

        /// <summary>
        /// Uses the same convention as Open: a nonnegative native result, or the negated last error
        /// code.
        /// </summary>
        public int Close(int device)
        {
            int ret = CloseHidDevice(device);
            if (ret < 0)
            {
                return -GetLastHidError();
            }
            return ret;
        }

        public void CloseAll()
        {
            CloseAllHidDevices();
        }

        public void ClearHidScreens()
        {
            CleanHidScreens();
        }
        /// <summary>
        /// The same event block is passed for both start and stop; the start flag alone chooses
        /// which action runs.
        /// </summary>
        public bool StartStopEvent(bool start)
        {
            return StartStopHidEvent(start, _eventCallback);
        }

        public bool StartStopKeepAlive(bool start, int device, int intervalSec)
        {
            return StartStopHidKeepAlive(start, device, intervalSec);
        }

        /// <summary>
        /// Incoming reports for this device are delivered to DataCallback through the shared data
        /// block and surface as OnData with the device index.
        /// </summary>
        public bool StartReading(int device)
        {
            return StartReadingHidDevice(device, _dataCallback);
        }

        public bool WriteData(int device, byte[] data)
        {
            // The byte count comes from the array length, widened through UInt64 to the native
            // size type.
            return WriteHidData(device, data, (UIntPtr)(UInt64)data.Length);
        }

        private void EventCallback(IntPtr self, C9HidEventType type, uint pid, uint vid)
        {
            OnEvent?.Invoke(type, pid, vid);
        }


        /// <summary>
        /// The length is not forwarded, because the marshalled array already has exactly that many
        /// bytes.
        /// </summary>
        private void DataCallback(IntPtr self, int index, byte[] data, uint length)
        {
            OnData?.Invoke(index, data);
        }
    }
    
}
