using NAudio.Wave;

namespace DrameNix.Common.Components.Ringer
{
    /// <summary>
    /// Wraps a WaveStream so that reads wrap back to the start at the end while EnableLooping is
    /// true. Position and Length pass through to the source.
    /// </summary>
    public class LoopStream : WaveStream
    {
        private readonly WaveStream _sourceStream;

        /// <summary>
        /// Creates a new Loop stream
        /// </summary>
        /// <param name="sourceStream">The stream to read from. Note: the Read method of this stream should return 0 when it reaches the end
        /// or else we will not loop to the start again.</param>
        public LoopStream(WaveStream sourceStream)
        {
            _sourceStream = sourceStream;
            EnableLooping = true;
        }

        /// <summary>
        /// Use this to turn looping on or off
        /// </summary>
        public bool EnableLooping { get; set; }

        /// <summary>
        /// Return source stream's wave format
        /// </summary>
        public override WaveFormat WaveFormat => _sourceStream.WaveFormat;

        /// <summary>
        /// LoopStream simply returns
        /// </summary>
        public override long Length => _sourceStream.Length;

        /// <summary>
        /// LoopStream simply passes on positioning to source stream
        /// </summary>
        public override long Position
        {
            get => _sourceStream.Position;
            set => _sourceStream.Position = value;
        }

        /// <summary>
        /// Fills the buffer completely while looping is on. With looping off it returns fewer bytes
        /// at the end, which ends playback.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            var totalBytesRead = 0;

            while (totalBytesRead < count)
            {
                var bytesRead = _sourceStream.Read(buffer, offset + totalBytesRead, count - totalBytesRead);

                if (bytesRead == 0 || _sourceStream.Position > _sourceStream.Length)
                {
                    // A source already at position 0 that yields nothing is empty, so the read
                    // stops instead of spinning forever.
                    if (_sourceStream.Position == 0 || !EnableLooping)
                    {
                        // something wrong with the source stream or looping is false, maybe we went past length
                        break;
                    }

                    // loop back to start
                    _sourceStream.Position = 0;
                }

                totalBytesRead += bytesRead;
            }

            return totalBytesRead;
        }
    }
}
