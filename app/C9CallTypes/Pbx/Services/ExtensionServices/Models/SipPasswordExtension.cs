/*
 * Decrypts a SIP password with the given AES helper and keeps the result in static fields as a
 * SecureString, handing back a plain string on each call.
 */
using System;
using MineTra.Components.Gateway;
using DrameNix.Common.Components.Logging;
using System.Security;
using DrameNix.Common.Extensions;

namespace C9CallTypes.Pbx.Services.ExtensionServices.Models
{
    public static class SipPasswordExtension
    {
        public static string GetSipDecryptedPassword(IAesUtilities aesUtilities, string encryptedPassword)
        {
            // Only the first call decrypts, and later calls return the cached value whatever
            // arguments they pass. The flag is set before decrypting, so an empty result from a
            // failed first attempt is what every later call gets.
            if (!_isDecrypted)
            {
                _isDecrypted = true;
                _decryptedPassword = DecryptPassword(aesUtilities, encryptedPassword).ConvertToSecureString();
            }

            return _decryptedPassword.ConvertToUnsecureString();

        }

        private static string DecryptPassword(IAesUtilities aesUtilities, string encryptedPassword)
        {
            string passwordText = string.Empty;

            // Null, empty or whitespace input skips decryption and yields an empty string, and a
            // decryption exception is logged and also yields an empty string.
            if (!string.IsNullOrWhiteSpace(encryptedPassword))
            {
                try
                {
                    passwordText = aesUtilities.Decrypt(
                        encryptedPassword);
                }
                catch (Exception exception)
                {
                    LogService.Instance.Error(
                        exception,
                        "Unable to decrypt sip password");

                    return passwordText;
                }
            }

            return passwordText;
        }

        #region Fields

        private static SecureString _decryptedPassword;
        private static bool _isDecrypted;
        #endregion
    }
}
