/*
 * Computes lowercase hex digests: MD5 for byte arrays and ASCII-encoded strings, and SHA-512 for a
 * file path or a stream. CompareChecksum hashes both arrays with the MD5 overload and compares the
 * resulting strings. The file-path SHA-512 overload opens the file and hands the stream to the
 * stream overload. Both SHA-512 methods log any exception as a warning through the injected log
 * service and return null instead of throwing.
 */
using C9Logging.Contracts;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DrameNix.Common.Components.Checksum
{
    public class ChecksumService : IChecksumService
    {
        private readonly ILogService _logService;

        public ChecksumService(ILogService logService)
        {
            _logService = logService;
        }

        public string ComputeChecksum(byte[] fileBytes)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(fileBytes);
                // BitConverter yields dash-separated uppercase pairs, so removing the dashes and
                // lowering gives 32 hex characters; bytes 0xAB, 0x01 become "AB-01" and then
                // "ab01".
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }

        public string ComputeChecksum(string notes)
        {
            using (var md5 = MD5.Create())
            {
                // ASCII encoding turns each non-ASCII character into '?', so strings that differ
                // only in such characters hash the same.
                var hash = md5.ComputeHash(Encoding.ASCII.GetBytes(notes));
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }

        public bool CompareChecksum(byte[] sourceBytes, byte[] destBytes)
        {
            // Returns false if either side is null, including when both are null.
            if (sourceBytes == null || destBytes == null)
            {
                return false;
            }
            var sourceHash = ComputeChecksum(sourceBytes);
            var destHash = ComputeChecksum(destBytes);
            return sourceHash.Equals(destHash);
        }

        public string GetSha512Checksum(string filePath)
        {
            try
            {
                using (FileStream fileStream = File.OpenRead(filePath))
                {
                    return GetSha512Checksum(fileStream);
                }
            }
            catch (Exception ex)
            {
                _logService.Warn(ex);
                return null;
            }
        }

        public string GetSha512Checksum(Stream stream)
        {
            var builder = new StringBuilder();
            try
            {
                using (var sha512 = SHA512.Create())
                using (var bufferedStream = new BufferedStream(stream, 100000))
                {
                    var checksum = sha512.ComputeHash(bufferedStream);
                    foreach (var value in checksum)
                    {
                        // "x2" gives two lowercase hex digits per byte, so the 64-byte SHA-512
                        // hash becomes 128 characters.
                        builder.Append(value.ToString("x2"));
                    }
                }
            }
            catch (Exception ex)
            {
                _logService.Warn(ex);
                return null;
            }
            return builder.ToString();
        }
    }
}
