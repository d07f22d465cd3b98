/*
 * String extension helpers for RSA encryption with a key pair kept in a named key container, plus
 * plain Base64 encoding. Each method catches every exception, logs it with the caller's context if
 * a log service exists, and returns null instead of throwing, so callers must check for null. Text
 * is converted with ASCII encoding, so any non-ASCII character becomes '?' and does not
 * round-trip.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using DrameNix.Common.Components.Logging;

namespace DrameNix.Common.Crypto
{
    public static class Encryption
    {
        // Key Container Name
        private const string KeyContainerName = "QuabeVia";

        // Cryptographic service provider parameters
        static readonly CspParameters Parameters;
        private const int KeySize = 2048;

        /// <summary>
        /// The parameters are built once, so every provider created later opens the same named
        /// container and uses the same persisted key pair for both directions.
        /// </summary>
        static Encryption()
        {
            Parameters = new CspParameters()
            {
                KeyContainerName = KeyContainerName
            };
        }

        public static string DecryptString(this string base64, string errorContext)
        {
            string output = null;
            try
            {
                var input = Convert.FromBase64String(base64);
                using (var provider = new RSACryptoServiceProvider(KeySize, Parameters))
                {
                    var encoding = new ASCIIEncoding();
                    // Passing true selects OAEP padding, which must match the padding used in
                    // EncryptString.
                    var bytesDecrypted = provider.Decrypt(input, true);
                    output = encoding.GetString(bytesDecrypted);
                }
            }
            catch (Exception e)
            {
                // The null-conditional call skips logging when no log service instance exists; the
                // only sign of failure is then the null result.
                LogService.Instance?.Error(e, $"Decrypt Failed. {errorContext}");
            }

            return output;
        }

        public static string EncryptString(this string input, string errorContext)
        {
            string output = null;
            try
            {
                using (var provider = new RSACryptoServiceProvider(KeySize, Parameters))

                {
                    var encoding = new ASCIIEncoding();
                    var bytesPlainTextData = encoding.GetBytes(input);
                    // With a 2048-bit key and OAEP padding, input longer than 214 bytes makes
                    // Encrypt throw, and the method returns null.
                    output = Convert.ToBase64String(provider.Encrypt(bytesPlainTextData, true));
                }
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, $"Encrypt Failed. {errorContext}");
            }

            return output;
        }

        /// <summary>
        /// Performs no decryption: it only decodes Base64 and reads the bytes as ASCII text.
        /// </summary>
        public static string DecryptBase64String(this string base64, string errorContext)
        {
            string output = null;
            try
            {
                var input = Convert.FromBase64String(base64);
                var encoding = new ASCIIEncoding();
                output = encoding.GetString(input);
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, $"Base64 Decode Failed. {errorContext}");
            }

            return output;
        }

        public static string ToBase64String(this string input, string errorContext)
        {
            string output = null;
            try
            {
                var encoding = new ASCIIEncoding();
                var bytesPlainTextData = encoding.GetBytes(input);
                output = Convert.ToBase64String(bytesPlainTextData);
            }
            catch (Exception e)
            {
                LogService.Instance?.Error(e, $"Base64 Encode Failed. {errorContext}");
            }

            return output;
        }
    }
}
