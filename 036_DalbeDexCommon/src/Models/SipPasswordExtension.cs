/*
 * Decrypts the SIP password through the supplied AES helper once per process and keeps the result
 * in a static SecureString. Each call returns it as a plain string.
 */
using MineTra.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Extensions;
using System.Security;

namespace DalbeDex.Common.Models
{
    public static class SipPasswordExtension
    {
        private static SecureString _decryptedPassword;
        private static bool _isDecrypted;

        public static string GetSipDecryptedPassword(IAesUtilities aesUtilities, string encryptedPassword)
        {
            // Only the first call decrypts. The flag is set before decrypting, so later calls
            // return the cached value whatever encrypted text they pass, including the empty
            // result of a failed first attempt.
            if (!_isDecrypted)
            {
                _isDecrypted = true;
                _decryptedPassword = DecryptPassword(aesUtilities, encryptedPassword).ConvertToSecureString();
            }

            return _decryptedPassword.ConvertToUnsecureString();
        }

        private static string DecryptPassword(IAesUtilities aesUtilities, string encryptedPassword)
        {
            // Blank input and a decryption exception both yield an empty string. The exception is
            // logged, not rethrown.
            var ret = string.Empty;
            if (!string.IsNullOrWhiteSpace(encryptedPassword))
            {
                try
                {
                    ret = aesUtilities.Decrypt(encryptedPassword);
                }
                catch (System.Exception ex)
                {
                    LogService.Instance.Error(ex, "Unable to decrypt sip password");
                    return ret;
                }
            }

            return ret;
        }
    }
}
