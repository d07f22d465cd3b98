/*
 * Converts a raw audio file into a 16 kHz, 16-bit WAV with NAudio's WaveFileWriter, copying sample
 * bytes unchanged. The source must therefore already be 16-bit 16 kHz PCM with the given channel
 * count. The first 44 bytes of the source are dropped when it is longer than that, and short
 * sources are padded with zeros. Returns true on success and false, with an error log, when an
 * exception is caught.
 */
using System;
using System.IO;
using System.Linq;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Contracts;
using NAudio.Wave;
using C9Logging.Contracts;

namespace QuabeVia.Components.VoiceRecording
{
    public class WaveFileWriterService : IWaveFileWriterService
    {
        private const int LinearSampleRate = 16000;
        private const int LinBitsPerSample = 16;
        /// <summary>
        /// The minimum audio length in samples per channel that short sources are padded with.
        /// </summary>
        private const int LinMinWav16bitAudioSamples = 4000;
        private const int MediaWaveHeaderByteSize = 44;
        private const int ReadChunkSize = 1048576; // 1M

        private ILogService _logService;
        private readonly ISystemIOService _systemIoService;
        private readonly IRecordingLocationService _recordingLocationService;

        public WaveFileWriterService(ILogService logService, IRecordingLocationService recordingLocationService, ISystemIOService systemIoService)
        {
            _logService = logService;
            _systemIoService = systemIoService;
            _recordingLocationService = recordingLocationService;
        }

        public bool Convert(string sourceFilePath, string destinationPath, int numChannels)
        {
            var success = false;
            try
            {
                // Any old output file is removed first, through the recording location's IO
                // strategy, before the writer creates a new one.
                _recordingLocationService.GetIoStrategy().TryDelete(destinationPath);
                using (var writer = new WaveFileWriter(destinationPath, new WaveFormat(LinearSampleRate, LinBitsPerSample, numChannels)))
                {
                    var start = 0 ;
                    using (var file = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
                    {
                        var chunk = new byte[ReadChunkSize];
                        file.Seek(start, SeekOrigin.Begin);
                        var read = file.Read(chunk, start, ReadChunkSize);

                        // With one channel this is 4000 * 1 * 2 = 8000 bytes, so sources under
                        // 8044 bytes take the padding branch; with two channels the threshold is
                        // 16044.
                        var emptySampleByteSize = LinMinWav16bitAudioSamples * numChannels * (LinBitsPerSample / 8);
                        if (read < MediaWaveHeaderByteSize + emptySampleByteSize)
                        {
                            // At or below 44 bytes the whole read is treated as audio; above that
                            // the first 44 bytes are dropped as a header.
                            var hasWaveAudioHeader = read > MediaWaveHeaderByteSize;
                            var allSampleBytes = new byte[read + emptySampleByteSize];
                            Array.Clear(allSampleBytes, 0, emptySampleByteSize);
                            Array.Copy(chunk, allSampleBytes, read);
                            // E.g. with one channel and a 1000-byte source the array is 9000
                            // bytes, and skipping 44 writes 956 source bytes followed by 8000 zero
                            // bytes.
                            var convert = hasWaveAudioHeader ? allSampleBytes.Skip(MediaWaveHeaderByteSize).ToArray() : allSampleBytes.ToArray();
                            writer.Write(convert, 0, convert.Length);
                        }
                        else
                        {
                            // The flag is true once the first chunk is written; only that chunk
                            // loses its leading 44 bytes.
                            var isFirstChunk = false;
                            while (read > 0)
                            {
                                if (!isFirstChunk)
                                {
                                    var convert = read > MediaWaveHeaderByteSize ? chunk.Take(read).Skip(MediaWaveHeaderByteSize).ToArray() : new byte[0];
                                    writer.Write(convert, 0, convert.Length);
                                    isFirstChunk = true;
                                }
                                else
                                {
                                    // Take(read) limits the write to the bytes filled by the last
                                    // read, since the buffer can still hold bytes from the
                                    // previous chunk.
                                    writer.Write(chunk.Take(read).ToArray(), 0, read);
                                }

                                read = file.Read(chunk, start, ReadChunkSize);
                            }
                        }
                    }

                    success = true;
                    _logService.Info("Conversion wav to lin finished. FileName=" + sourceFilePath.ToFileName());
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "FAILED to convert wav to lin. FileName=" + sourceFilePath.ToFileName());
            }
            return success;
        }
    }
}
