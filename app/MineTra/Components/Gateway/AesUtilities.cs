/*
 * Decrypts base64 strings sealed with AES-GCM, using a key taken from the user's STUN/TURN
 * settings. Init must run first to load the key; until then Decrypt returns its input unchanged.
 * Each input is split into ciphertext and a trailing 16-byte tag, which AesGcm checks before the
 * UTF-8 plaintext is returned.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using System;
using System.Security.Cryptography;
using System.Text;

namespace MineTra.Components.Gateway
{
    public class AesUtilities : IAesUtilities
    {
        private readonly ILogService _logService;

        /// <summary>
        /// Decoded once per instance and passed as the nonce to every Decrypt call.
        /// </summary>
        private readonly byte[] _iv = HexDecode("ca75195fe1b780adc1652389");
        private const int TAG_LENGTH_IN_BYTES = 16;

        private byte[] _key;

        public AesUtilities(ILogService logService)
        {
            _logService = logService;
        }

        public void Init(IUserInfo userInfo)
        {
            // Prefers the dynamic key and falls back to the static one only when the dynamic key
            // is null or empty; if both are missing, HexDecode yields null and Decrypt stays in
            // pass-through mode.
            var strKeyHex = !string.IsNullOrEmpty(userInfo.StunTurnDynamic?.CryptoKey)
                ? userInfo.StunTurnDynamic?.CryptoKey
                : userInfo.StunTurn?.CryptoKey;

            _key = HexDecode(strKeyHex);
            
            _logService.Error($"UserInfo.StunTurnDynamic.Crypto hasValue={!string.IsNullOrEmpty(userInfo.StunTurnDynamic?.CryptoKey)}");
        }

        public string Decrypt(string input)
        {
            if (_key == null)
            {
                return input;
            }

            byte[] plaintext = null;

            try
            {
                byte[] cipherDataAndTag = Convert.FromBase64String(input);

                if (cipherDataAndTag.Length < TAG_LENGTH_IN_BYTES)
                {
                    throw new ArgumentException("Encrypted input is too short to contain a GCM authentication tag.");
                }

                // Example: 40 decoded bytes give 24 bytes of ciphertext followed by the 16-byte
                // tag.
                int ciphertextLength = cipherDataAndTag.Length - TAG_LENGTH_IN_BYTES;
                byte[] ciphertext = new byte[ciphertextLength];
                byte[] tag = new byte[TAG_LENGTH_IN_BYTES];

                Buffer.BlockCopy(cipherDataAndTag, 0, ciphertext, 0, ciphertextLength);
                Buffer.BlockCopy(cipherDataAndTag, ciphertextLength, tag, 0, TAG_LENGTH_IN_BYTES);

                plaintext = new byte[ciphertextLength];

                using (var aesGcm = new AesGcm(_key, TAG_LENGTH_IN_BYTES))
                {
                    // AesGcm throws when the tag check fails; the catch below wraps that, along
                    // with base64 and length errors, into one exception.
                    aesGcm.Decrypt(_iv, ciphertext, tag, plaintext);
                }    

                return Encoding.UTF8.GetString(plaintext);
            }
            catch (Exception ex)
            {
                throw new Exception("Exception caught during AES decryption", ex);
            }
            finally
            {
                // Also runs on success, after GetString has already copied the text out, so the
                // plaintext bytes are zeroed on every path.
                if (plaintext != null)
                {
                    Array.Clear(plaintext, 0, plaintext.Length);
                    plaintext = null;
                }
            }
        }

        private static byte[] HexDecode(string hex)
        {
            if (hex == null) return null;

            // Two hex characters per byte, so 6 characters give 3 bytes; an odd trailing character
            // is dropped, and a non-hex pair makes Convert.ToByte throw.
            var result = new byte[hex.Length / 2];

            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }

            return result;
        }
    }
}
