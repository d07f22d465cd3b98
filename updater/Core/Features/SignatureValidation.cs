/*
 * Asks Windows, through WinVerifyTrust in wintrust.dll, whether a file's Authenticode signature is
 * trusted. VerifySignature copies a file-info record, and a trust-data record pointing at it, into
 * unmanaged memory, then makes the call and frees both blocks afterwards. A missing file, a
 * nonzero result or a missing native DLL or entry point each give false and a log line.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace AutoUpdater.Core.Features;

/// <summary>
/// Checks the Authenticode signature of the program before the updater starts it again.
/// </summary>
public static class SignatureValidation
{
    private static readonly Guid GenericVerifyV2 = new("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

    /// <summary>
    /// True only for a file whose signature Windows trusts; every failure is logged.
    /// </summary>
    public static bool VerifySignature(string path)
    {
        if (!File.Exists(path))
        {
            Logger.AddMessage($"Signature check: {path} not found");
            return false;
        }

        // Size is taken from the marshaled layout so the native side knows how large a record it
        // is given.
        var fileInfo = new WinTrustFileInfo { Size = Marshal.SizeOf<WinTrustFileInfo>(), FilePath = path };
        // This block is allocated before the try so the finally always frees it, while dataPtr
        // starts at zero and is freed only once allocated.
        var fileInfoPtr = Marshal.AllocHGlobal(fileInfo.Size);
        var dataPtr = IntPtr.Zero;
        try
        {
            Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);
            var data = new WinTrustData
            {
                Size = Marshal.SizeOf<WinTrustData>(),
                UiChoice = 2,              // no UI
                RevocationChecks = 0,
                UnionChoice = 1,           // a file
                FileInfo = fileInfoPtr,
                StateAction = 0,
                ProvFlags = 0
            };
            // The trust data holds fileInfoPtr, so both blocks must stay allocated until
            // WinVerifyTrust returns.
            dataPtr = Marshal.AllocHGlobal(data.Size);
            Marshal.StructureToPtr(data, dataPtr, false);

            // A local copy is needed because a static readonly field cannot be passed by ref.
            var guid = GenericVerifyV2;
            // A handle of -1 is passed in place of a window.
            var result = WinVerifyTrust(new IntPtr(-1), ref guid, dataPtr);
            if (result != 0)
            {
                Logger.AddMessage($"Signature check of {path} failed: 0x{result:X8}");
            }

            return result == 0;
        }
        catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException)
        {
            Logger.AddMessage($"Signature check of {path} not possible: {ex.Message}");
            return false;
        }
        finally
        {
            Marshal.FreeHGlobal(fileInfoPtr);
            if (dataPtr != IntPtr.Zero) Marshal.FreeHGlobal(dataPtr);
        }
    }

    [DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
    private static extern uint WinVerifyTrust(IntPtr hwnd, ref Guid actionId, IntPtr data);

    /// <summary>
    /// Sequential layout puts the fields at the native offsets in declaration order, so reordering
    /// or removing one changes what Windows reads.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WinTrustFileInfo
    {
        public int Size;
        public string FilePath;
        public IntPtr File;
        public IntPtr KnownSubject;
    }

    /// <summary>
    /// Fields never set in VerifySignature are marshaled as zero or null pointers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WinTrustData
    {
        public int Size;
        public IntPtr PolicyCallbackData;
        public IntPtr SipClientData;
        public int UiChoice;
        public int RevocationChecks;
        public int UnionChoice;
        public IntPtr FileInfo;
        public int StateAction;
        public IntPtr StateData;
        public string? UrlReference;
        public int ProvFlags;
        public int UiContext;
        public IntPtr SignatureSettings;
    }
}
