/*
 * Tests how AesUtilities decrypts the STUN/TURN password after Init with a user's info. Encrypted
 * builds cipher text the way the service sends it, and Utilities gives an initialised AesUtilities
 * whose logger does nothing. The cases cover the choice between the dynamic and the static key, a
 * user with no key at all, and input that is too short or has been altered.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using MineTra.Components.Gateway;
using Xunit;

namespace DrameNix.Tests.Media
{
    public class AesUtilitiesTests
    {
        /// <summary>
        /// Proxy for ILogService: every call does nothing and returns null.
        /// </summary>
        public class Silent : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) => null;
        }

        private const string Key = "000102030405060708090a0b0c0d0e0f";

        // The STUN password as the service sends it: AES-GCM under the user's key and the fixed
        // nonce, the 16-byte tag after the cipher text, in base64.
        private static string Encrypted(string text)
        {
            var plain = Encoding.UTF8.GetBytes(text);
            var cipher = new byte[plain.Length];
            var tag = new byte[16];
            // The second argument is the tag size in bytes, matching the 16-byte tag array.
            using (var gcm = new AesGcm(Convert.FromHexString(Key), 16))
                gcm.Encrypt(Convert.FromHexString("ca75195fe1b780adc1652389"), plain, cipher, tag);
            return Convert.ToBase64String(cipher.Concat(tag).ToArray());
        }

        private static AesUtilities Utilities(UserInfo userInfo)
        {
            var aes = new AesUtilities(DispatchProxy.Create<ILogService, Silent>());
            aes.Init(userInfo);
            return aes;
        }

        [Fact]
        public void TheStunPasswordIsDecryptedWithTheDynamicKeyElseTheStaticOne()
        {
            // The static key here is not the one used to encrypt, so decryption succeeds only if
            // the dynamic key is chosen when it is set.
            var dynamicKey = Utilities(new UserInfo { StunTurn = new StunTurn { CryptoKey = new string('f', 32) }, StunTurnDynamic = new StunTurnDynamic { CryptoKey = Key } });
            var staticKey = Utilities(new UserInfo { StunTurn = new StunTurn { CryptoKey = Key }, StunTurnDynamic = new StunTurnDynamic() });

            Assert.Equal("turn-secret", dynamicKey.Decrypt(Encrypted("turn-secret")));
            Assert.Equal("turn-secret", staticKey.Decrypt(Encrypted("turn-secret")));
        }

        [Fact]
        public void WithoutAKeyThePasswordIsUsedAsItIsAndAShortOrAlteredOneThrows()
        {
            var aes = Utilities(new UserInfo { StunTurn = new StunTurn { CryptoKey = Key } });
            var altered = Convert.FromBase64String(Encrypted("turn-secret"));
            // Flipping one bit of the first cipher byte keeps the length valid, so the failure can
            // only come from the GCM tag check.
            altered[0] ^= 1;

            Assert.Equal("plain", Utilities(new UserInfo()).Decrypt("plain"));
            Assert.Throws<Exception>(() => aes.Decrypt(Convert.ToBase64String(new byte[8])));
            Assert.Throws<Exception>(() => aes.Decrypt(Convert.ToBase64String(altered)));
        }
    }
}
