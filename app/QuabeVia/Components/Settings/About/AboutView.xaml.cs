/*
 * Watches the keys typed while the About view is shown and, when the letters typed since it last
 * loaded match a secret from the app settings, turns on the shared diagnostics flag. Loaded
 * empties the letter buffer and moves focus to Bd, so PreviewKeyDown sees the keystrokes. After
 * every key, PreviewKeyDown decrypts the configured value with Decrypt and compares it with the
 * buffer. Decrypt reads salt, IV and ciphertext from one Base64 string, derives a key with PBKDF2
 * and decrypts with Rijndael in CBC mode.
 */
using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;
using DrameNix.Common.Extensions;
using C9Theme;

namespace QuabeVia.Components.Settings.About
{
    [ExcludeFromCodeCoverage]
    public partial class AboutView
    {
        /// <summary>
        /// Holds the lowercased letters typed since the view last loaded. In this class only Loaded
        /// empties it, so a stray letter typed before the sequence blocks a match until the view
        /// loads again.
        /// </summary>
        private SecureString _code = new SecureString();
        /// <summary>
        /// Sets the key and block size in bits. Divided by 8 it gives 32 bytes, the length of the
        /// salt, the IV and the derived key.
        /// </summary>
        private const int Keysize = 256;
        private const int DerivationIterations = 1000;
        private readonly string _target;

        public AboutView()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            PreviewKeyDown += OnPreviewKeyDown;

        }

        public AboutView(IAboutViewModel aboutViewModel)
            : this()
        {
            // Holds the encrypted Base64 target read from app settings. The parameterless
            // constructor leaves it unset.
            _target = ConfigurationManager.AppSettings["Code"];
            DataContext = aboutViewModel;
        }

        /// <summary>
        /// Expects Base64 of salt, IV and ciphertext joined in that order. For a 128-byte payload,
        /// bytes 0–31 are the salt, bytes 32–63 the IV and bytes 64–127 the ciphertext.
        /// </summary>
        public static string Decrypt(string cipherText, string passPhrase)
        {
            byte[] fullCipher = Convert.FromBase64String(cipherText);
            var saltStringBytes = fullCipher.Take(Keysize / 8).ToArray();
            var ivStringBytes = fullCipher.Skip(Keysize / 8).Take(Keysize / 8).ToArray();
            var cipherTextBytes = fullCipher.Skip((Keysize / 8) * 2).Take(fullCipher.Length - ((Keysize / 8) * 2)).ToArray(); ;

            // PBKDF2 with 1000 iterations turns the pass phrase and salt into the 32-byte key.
            // Encryption must have used the same phrase, salt and count.
            using (var password = new Rfc2898DeriveBytes(passPhrase, saltStringBytes, DerivationIterations))
            {
                var keyBytes = password.GetBytes(Keysize / 8);

                using (var symmetricKey = new RijndaelManaged())
                {
                    // A 256-bit block needs a 32-byte IV. RijndaelManaged allows this block size,
                    // but the AES standard does not.
                    symmetricKey.BlockSize = Keysize;
                    symmetricKey.Mode = CipherMode.CBC;
                    symmetricKey.Padding = PaddingMode.PKCS7;

                    using (var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivStringBytes))
                    {
                        using (var memoryStream = new MemoryStream(cipherTextBytes))
                        {
                            using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                            {
                                // Removing the padding leaves the plaintext shorter than the
                                // ciphertext, so this buffer is big enough. The byte count
                                // returned by Read marks the real end.
                                var plainTextBytes = new byte[cipherTextBytes.Length];
                                var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                                memoryStream.Close();
                                cryptoStream.Close();

                                return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
                            }
                        }
                    }
                }
            }
        }

        private static byte[] Generate256BitsOfRandomEntropy()
        {
            var randomBytes = new byte[32];
            using (var rngCsp = new RNGCryptoServiceProvider())
            {
                rngCsp.GetBytes(randomBytes);
            }
            return randomBytes;
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            _code.Clear();

            // Focusing through the dispatcher waits until queued work, such as finishing the load,
            // has run, so Bd keeps the focus.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Bd.Focus();
            }));
        }

        void OnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // Key.A through Key.Z are contiguous and named by their letters, so Shift+A still adds
            // 'a'. Other keys add nothing, but the comparison below still runs for them.
            if (keyEventArgs.Key >= Key.A && keyEventArgs.Key <= Key.Z)
            {
                _code.AppendChar(keyEventArgs.Key.ToString().ToLowerInvariant()[0]);
            }

            if (Decrypt(_target, string.Empty) == _code.ConvertToUnsecureString())
            {
                // Sets the shared diagnostics flag. Nothing in this class clears it.
                EnvironmentService.Default.ShowDiagnose = true; 
            }
        }
    }
}
