/*
 * Drives a native Opus transcoder from managed code. Each constructor first turns the input and
 * the output into native stream handles, then creates the native state from both handles. A
 * managed stream reaches native code through a pair of read and write callbacks, while a file-path
 * input is opened natively. The setter methods pass options to that state, and Transcode runs the
 * conversion over the same two handles. Dispose must be called to release the state, the stream
 * handles and the callback memory.
 */
using MineTra.Contracts;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MineTra.Components.NativeAppBridge
{
    public class C9OpusTranscode : IDisposable
    {
        private C9OpusStream _inStream;
        private C9OpusFileStream _inFileStream;
        private C9OpusStream _outStream;
        private IntPtr _inHandle = IntPtr.Zero;
        private IntPtr _outHandle = IntPtr.Zero;
        private IntPtr _state = IntPtr.Zero;
        /// <summary>
        /// Holds the status returned by C9OpusCreate. Transcode overwrites it only when it returns
        /// a negative value, so a later non-negative run never clears an earlier failure.
        /// </summary>
        private int _result = 0;

        /// <summary>
        /// Both sides are managed streams, and each one gets a callback-based native handle before
        /// the state is created from the two handles.
        /// </summary>
        public C9OpusTranscode(Stream input, Stream output, string tag)
        {
            _inStream = new C9OpusStream(input);
            _inHandle = _inStream.Handle;
            _outStream = new C9OpusStream(output);
            _outHandle = _outStream.Handle;
            _result = C9OpusInterop.C9OpusCreate(out _state, _inHandle, _outHandle, tag);
        }

        /// <summary>
        /// The input is a file path opened natively as an input stream (flag true), while the
        /// output stays a managed stream.
        /// </summary>
        public C9OpusTranscode(string input, Stream output, string tag)
        {
            _inFileStream = new C9OpusFileStream(input, true);
            _inHandle = _inFileStream.Handle;
            _outStream = new C9OpusStream(output);
            _outHandle = _outStream.Handle;
            _result = C9OpusInterop.C9OpusCreate(out _state, _inHandle, _outHandle, tag);
        }

        public void Dispose()
        {
            // The native state is released first, before the stream handles it was created from.
            // Clearing the field makes a second Dispose skip this release.
            if (_state != IntPtr.Zero)
            {
                C9OpusInterop.C9OpusRelease(_state);
                _state = IntPtr.Zero;
            }

            // Only one of _inStream and _inFileStream is set, depending on which constructor ran,
            // so the null checks pick the one in use.
            if (_inStream != null)
            {
                _inStream.Dispose();
            }

            if (_inFileStream != null)
            {
                _inFileStream.Dispose();
            }

            if (_outStream != null)
            {
                _outStream.Dispose();
            }
        }

        /// <summary>
        /// Each setter forwards its value to the native state and returns its status code. All of
        /// them use _state, which is zero after Dispose.
        /// </summary>
        public int SetApplication(int application)
        {
            return C9OpusInterop.C9OpusSetApplication(_state, application);
        }

        public int SetBitRate(int bitrate)
        {
            return C9OpusInterop.C9OpusSetBitRate(_state, bitrate);
        }

        public int SetVBR(int mode)
        {
            return C9OpusInterop.C9OpusSetVBR(_state, mode);
        }

        /// <summary>
        /// The bool becomes 1 for true and 0 for false. The loudness and VAD switches below instead
        /// pass the bool itself, marshaled as one byte.
        /// </summary>
        public int SetFEC(bool enable)
        {
            return C9OpusInterop.C9OpusSetFEC(_state, enable == false ? 0 : 1);
        }

        public int SetDTX(bool enable)
        {
            return C9OpusInterop.C9OpusSetDTX(_state, enable == false ? 0 : 1);
        }

        public int SetComplexity(int complexity)
        {
            return C9OpusInterop.C9OpusSetComplexity(_state, complexity);
        }

        public int SetMinDuration(int ms)
        {
            return C9OpusInterop.C9OpusSetMinDuration(_state, ms);
        }

        public int EnableLoudNormFilter(bool enable)
        {
            return C9OpusInterop.C9OpusEnableLoudNormFilter(_state, enable);
        }

        public int EnableVadDetection(bool enable)
        {
            return C9OpusInterop.C9OpusEnableVadDetection(_state, enable);
        }

        public int[] GetVadCounter()
        {
            // The two counters come back through out parameters written straight into the array
            // slots; the native return value is dropped.
            int[] result = new int[2];
            C9OpusInterop.C9OpusGetVadCounter(_state, out result[0], out result[1]);
            return result;
        }


        /// <summary>
        /// Reports the creation status unless a Transcode call has since returned a negative value.
        /// For example, create gives 0 and Transcode gives -3, so this returns -3, and it still
        /// returns -3 after a later Transcode returns 5.
        /// </summary>
        public int GetResult()
        {
            return _result;
        }

        public int Transcode()
        {
            // Runs the conversion between the handles fixed at construction. A negative result is
            // also stored for GetResult.
            int result = C9OpusInterop.C9OpusTranscodeStream(_state, _inHandle, _outHandle);
            if(result < 0)
            {
                _result = result;
            }
            return result;
        }

        /// <summary>
        /// Owns a native stream opened from a file path. The flag picks the native input
        /// constructor (true) or the output constructor (false).
        /// </summary>
        private class C9OpusFileStream : IDisposable
        {
            private IntPtr _handle;
            public IntPtr Handle { get { return _handle; } }

            public C9OpusFileStream(string filePath, bool intput)
            {
                if(intput)
                {
                    _handle = C9OpusInterop.C9OpusInStreamCreate(filePath);
                }
                else
                {
                    _handle = C9OpusInterop.C9OpusOutStreamCreate(filePath);
                }
            }

            public void Dispose()
            {
                // Zeroing the handle keeps a repeated Dispose from releasing it twice.
                if (_handle != IntPtr.Zero)
                {
                    C9OpusInterop.C9OpusStreamRelease(_handle);
                    _handle = IntPtr.Zero;
                }
            }
        }
        
        /// <summary>
        /// Exposes a managed Stream to native code as a struct of two callbacks copied into
        /// unmanaged memory, from which a native stream handle is made.
        /// </summary>
        private class C9OpusStream : IDisposable
        {
            private IntPtr _native = IntPtr.Zero;
            private IntPtr _handle = IntPtr.Zero;
            private Stream _stream;
            /// <summary>
            /// Kept in a field so the delegates stay reachable for as long as native code may call
            /// them. If they were collected, the function pointers copied into unmanaged memory
            /// would be invalid.
            /// </summary>
            private C9OpusInterop.C9OpusStreamInterface _nativeDelegate;
            public IntPtr Handle { get { return _handle; } }

            public C9OpusStream(Stream stream)
            {
                _stream = stream;
                _nativeDelegate = new C9OpusInterop.C9OpusStreamInterface()
                {
                    Read = Read,
                    Write = Write,
                };
                // Allocates a fresh unmanaged block sized for the struct. Passing false tells
                // StructureToPtr there is no old content to free.
                _native = Marshal.AllocHGlobal(Marshal.SizeOf(_nativeDelegate));
                Marshal.StructureToPtr(_nativeDelegate, _native, false);
                _handle = C9OpusInterop.C9OpusStreamCreate(_native);
            }

            public void Dispose()
            {
                // The native handle is released before the block it was created from is freed.
                if (_handle != IntPtr.Zero)
                {
                    C9OpusInterop.C9OpusStreamRelease(_handle);
                    _handle = IntPtr.Zero;
                }

                if (_native != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(_native);
                    _native = IntPtr.Zero;
                }
            }

            /// <summary>
            /// Native code asks for up to length bytes, and the stream may return fewer, so only
            /// that count is copied to data and returned, with 0 at end of stream. For example,
            /// asking for 4096 bytes with 1000 left copies and returns 1000.
            /// </summary>
            private int Read(IntPtr self, IntPtr data, int length)
            {
                byte[] bytes = new byte[length];
                length = _stream.Read(bytes, 0, length);
                Marshal.Copy(bytes, 0, data, length);
                return length;
            }

            /// <summary>
            /// Copies length bytes out of native memory, writes all of them to the stream and
            /// reports length as written.
            /// </summary>
            private int Write(IntPtr self, IntPtr data, int length)
            {
                byte[] bytes = new byte[length];
                Marshal.Copy(data, bytes, 0, length);
                _stream.Write(bytes, 0, length);
                return length;
            }
        }

        private class C9OpusInterop
        {
            /// <summary>
            /// Every import below binds to this native library with the cdecl calling convention.
            /// </summary>
            private const string DllName = "NativeAppBridge";

            /// <summary>
            /// The tag is marshaled as an ANSI C string, while the file names further down go
            /// through the UTF-8 custom marshaler.
            /// </summary>
            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int C9OpusCreate(out IntPtr state, IntPtr inStream, IntPtr outStream, [MarshalAs(UnmanagedType.LPStr)]string tag);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern void C9OpusRelease(IntPtr state);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int C9OpusSetApplication(IntPtr state, int application);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int C9OpusSetBitRate(IntPtr state, int bitrate);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int C9OpusSetVBR(IntPtr state, int mode);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int C9OpusSetFEC(IntPtr state, int enable);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int C9OpusSetDTX(IntPtr state, int enable);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int C9OpusSetComplexity(IntPtr state, int complexity);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int C9OpusSetMinDuration(IntPtr state, int ms);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int C9OpusEnableLoudNormFilter(IntPtr state, [MarshalAs(UnmanagedType.I1)] bool enable);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int C9OpusEnableVadDetection(IntPtr state, [MarshalAs(UnmanagedType.I1)] bool enable);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int C9OpusGetVadCounter(IntPtr state, out int speechDurationMs1, out int speechDurationMs2);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern int C9OpusTranscodeStream(IntPtr state, IntPtr inStream, IntPtr outStream);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr C9OpusInStreamCreate([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "MineTra.Components.NativeAppBridge.Utf8StringMarshaler")] string fileName);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr C9OpusOutStreamCreate([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "MineTra.Components.NativeAppBridge.Utf8StringMarshaler")] string fileName);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern IntPtr C9OpusStreamCreate(IntPtr stream);

            [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
            public static extern void C9OpusStreamRelease(IntPtr handle);

            /// <summary>
            /// Field order fixes the native layout, with Read's pointer first and then Write's, so
            /// swapping them would swap the callbacks native code calls. Each callback takes the
            /// stream pointer, a buffer and a byte count and returns a byte count.
            /// </summary>
            public struct C9OpusStreamInterface
            {
                [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
                public delegate int DelegateRead(IntPtr self, IntPtr data, int length);
                [MarshalAs(UnmanagedType.FunctionPtr)]
                public DelegateRead Read;

                [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
                public delegate int DelegateWrite(IntPtr self, IntPtr data, int length);
                [MarshalAs(UnmanagedType.FunctionPtr)]
                public DelegateWrite Write;

            }
        }
    }
}
