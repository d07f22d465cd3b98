/*
 * Presents a byte array to TagLib as an in-memory file, so tags can be read or written without
 * touching disk; one MemoryStream serves as both ReadStream and WriteStream and shares a single
 * position.
 */
using System.IO;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models;
using C9Logging.Contracts;
using Prism.Events;
using Prism.Ioc;
using TagLib;
using TagLib.Id3v2;
using File = TagLib.File;

namespace DrameNix.Common.Components.ActivityRecord
{
    // ReSharper disable once UnusedType.Global
    public class RecordingFileAbstraction : File.IFileAbstraction
    {
        public RecordingFileAbstraction(string name, byte[] bytes)
        {
            Name = name;
            var memoryStream = new MemoryStream(bytes);
            ReadStream = memoryStream;
            WriteStream = memoryStream;
        }
        /// <summary>
        /// Disposes whichever stream TagLib hands back; since both properties point to the same
        /// MemoryStream, closing one closes both.
        /// </summary>
        public void CloseStream(Stream stream)
        {
            stream.Dispose();
        }

        public string Name { get; private set; }
        public Stream ReadStream { get; private set; }
        public Stream WriteStream { get; private set; }
    }
}
