/*
 * Marshals strings between managed code and native code as null-terminated UTF-8. The runtime gets
 * the single shared instance through GetInstance, calls MarshalManagedToNative to allocate an
 * HGlobal copy ending in a zero byte, and later hands that pointer to CleanUpNativeData to be
 * freed. Native pointers coming back are read up to the first zero byte and decoded, with a null
 * pointer becoming an empty string.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MineTra.Components.NativeAppBridge
{
    class Utf8StringMarshaler : ICustomMarshaler
    {
        /// <summary>
        /// One instance without state serves every call site; the cookie passed to GetInstance is
        /// ignored.
        /// </summary>
        private static ICustomMarshaler Instance = new Utf8StringMarshaler();

        #region ICustomMarshaler Members

        public static ICustomMarshaler GetInstance(string cookie)
        {
            return Instance;
        }

        object ICustomMarshaler.MarshalNativeToManaged(IntPtr pNativeData)
        {
            if (pNativeData == IntPtr.Zero)
            {
                return "";
            }

            int len = 0;
            // Counts bytes up to the terminating zero, so the pointer must reference
            // null-terminated memory; this method never frees the native buffer.
            while (Marshal.ReadByte(pNativeData, len) != 0)
            {
                len++;
            }

            byte[] buff = new byte[len];
            Marshal.Copy(pNativeData, buff, 0, len);
            return Encoding.UTF8.GetString(buff);
        }

        IntPtr ICustomMarshaler.MarshalManagedToNative(object ManagedObj)
        {
            if (ManagedObj == null)
            {
                return IntPtr.Zero;
            }

            if (!(ManagedObj is string))
            {
                throw new MarshalDirectiveException("Utf8StringMarshaler must be used on a string.");
            }

            // not null terminated
            byte[] utf8str = Encoding.UTF8.GetBytes((string)ManagedObj);

            // allocate unmanaged memory buffer
            IntPtr unmanagedBuffer = Marshal.AllocHGlobal(utf8str.Length + 1);

            // copy UTF8 bytes to unmanaged memory
            Marshal.Copy(utf8str, 0, unmanagedBuffer, utf8str.Length);

            // write null terminator
            Marshal.WriteByte(unmanagedBuffer, utf8str.Length, 0);

            // The extra byte holds the terminator, so "é" needs 2 bytes plus 1; the buffer stays
            // allocated until CleanUpNativeData frees it with FreeHGlobal.
            return unmanagedBuffer;
        }

        void ICustomMarshaler.CleanUpNativeData(IntPtr pNativeData)
        {
            if (pNativeData == IntPtr.Zero)
            {
                return;
            }

            Marshal.FreeHGlobal(pNativeData);
        }

        void ICustomMarshaler.CleanUpManagedData(Object ManagedObj)
        {
        }

        int ICustomMarshaler.GetNativeDataSize()
        {
            // Reports the size of a pointer, because the native value is a pointer to the bytes,
            // not the bytes themselves.
            return IntPtr.Size;
        }

        #endregion ICustomMarshaler Members
    }
}
