/*
 * Declares checksum helpers for byte arrays, strings, file paths and streams, with
 * GetSha512Checksum overloaded for a path or a Stream.
 */
using System.IO;

namespace DrameNix.Common.Components.Checksum
{
    public interface IChecksumService
    {
        string ComputeChecksum(byte[] fileBytes);
        string ComputeChecksum(string notes);
        bool CompareChecksum(byte[] sourceBytes, byte[] destBytes);
        string GetSha512Checksum(string filePath);
        public string GetSha512Checksum(Stream stream);
    }
}
