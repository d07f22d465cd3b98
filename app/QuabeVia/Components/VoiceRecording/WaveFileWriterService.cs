/*
 * Copies a raw audio file into a WAV file with 16 kHz, 16-bit PCM format and the given channel
 * count, dropping the source's first 44 bytes as a header. Inputs too small for the minimum audio
 * length are padded with zero bytes. Convert returns true once writing finishes. Any exception is
 * logged and the method returns false.
 */
using System;
using System.IO;
using System.Linq;
using C9Logging.Contracts;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.VoiceRecording;
using NAudio.Wave;
using static QuabeVia.Components.VoiceRecording.RecordingExtensions;

namespace QuabeVia.Components.VoiceRecording
{
    public class WaveFileWriterService : IWaveFileWriterService
    {
        private const int LinearSampleRate = 16000;
        private const int LinBitsPerSample = 16;
        private const int LinMinWav16bitAudioSamples = 4000;
        private const int MediaWaveHeaderByteSize = 44;
        /// <summary>
        /// 0x00100000 is 1,048,576 bytes, the buffer size for each read.
        /// </summary>
        private const int ReadChunkSize = 0x00100000;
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
            var bRet = false;
            try
            {
                // Any existing destination file is deleted first, so the writer starts a new file.
                _recordingLocationService.GetIoStrategy().TryDelete(destinationPath, default, true);
                using (var writer = new WaveFileWriter(destinationPath, new WaveFormat(LinearSampleRate, LinBitsPerSample, numChannels)))
                {
                    int readIndex = 0;
                    using (var fileStream = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
                    {
                        byte[] readBuffer = new byte[ReadChunkSize];
                        // readIndex stays 0 and is used both as the file position and as the
                        // buffer offset.
                        fileStream.Seek(readIndex, SeekOrigin.Begin);
                        var numBytesRead = fileStream.Read(readBuffer, readIndex, ReadChunkSize);
                        // This is the minimum number of samples times channels times 2 bytes per
                        // 16-bit sample. Mono needs 8000 bytes, and stereo needs 16000.
                        var numAudioBytes = LinMinWav16bitAudioSamples * numChannels * 2;

                        // Only the first read is measured. For mono, any first chunk under 8044
                        // bytes takes this padded branch.
                        if (numBytesRead < MediaWaveHeaderByteSize + numAudioBytes)
                        {
                            // NAudio needs at least 4000 packets worth of data (to open a lin file) so add zero packets up to that length
                            var hadDataToCopy = numBytesRead > MediaWaveHeaderByteSize;
                            var data = new byte[numBytesRead + numAudioBytes];
                            Array.Clear(data, 0, numAudioBytes);
                            Array.Copy(readBuffer, data, numBytesRead);
                            // For mono with 1000 bytes read, data is 9000 bytes and 8956 bytes are
                            // written after the header is dropped. With 44 bytes or fewer, nothing
                            // is dropped, so 30 bytes read gives 8030 bytes written.
                            var dataToWrite = hadDataToCopy ? data.Skip(MediaWaveHeaderByteSize).ToArray() : data.ToArray();
                            writer.Write(dataToWrite, 0, dataToWrite.Length);
                        }
                        else
                        {
                            // False until the first chunk has been written without its header.
                            // Later chunks are written whole.
                            var stripHeader = false;
                            while (numBytesRead > 0)
                            {
                                if (!stripHeader)
                                {

                                    byte[] saveData = numBytesRead > MediaWaveHeaderByteSize ? readBuffer.Take(numBytesRead).Skip(MediaWaveHeaderByteSize).ToArray() : new byte[0];
                                    writer.Write(saveData, 0, saveData.Length);
                                    stripHeader = true;
                                }
                                else
                                {
                                    writer.Write(readBuffer.Take(numBytesRead).ToArray(), 0, numBytesRead);
                                }
                                // Read returns 0 at end of file, which ends the loop.
                                numBytesRead = fileStream.Read(readBuffer, readIndex, ReadChunkSize);
                            }
                        }
                    }
                    bRet = true;
                    _logService.Info($"Conversion wav to lin finished. FileName={sourceFilePath.ToFileName()}");
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"FAILED to convert wav to lin. FileName={sourceFilePath.ToFileName()}");
            }
            return bRet;
        }
    }
}
