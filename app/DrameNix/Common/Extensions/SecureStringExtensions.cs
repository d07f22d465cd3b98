/*
 * Converts between SecureString and plain string.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace DrameNix.Common.Extensions
{
    public static class SecureStringExtensions
    {
        public static string ConvertToUnsecureString(this SecureString text)
        {
            var p = System.IntPtr.Zero;
            try
            {
                // The secret is copied into an unmanaged Unicode buffer and read into a managed
                // string; the finally block zeroes and frees the buffer even when reading throws.
                p = Marshal.SecureStringToGlobalAllocUnicode(text);
                return Marshal.PtrToStringUni(p);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(p);
            }
        }

        public static SecureString ConvertToSecureString(this string text)
        {
            var result = new SecureString();
            // Null or empty input gives an empty SecureString.
            if (!string.IsNullOrEmpty(text))
            {
                foreach (var c in text.ToCharArray())
                {
                    result.AppendChar(c);
                }
            }
            return result;
        }
    }
}
