/*
 * Wraps a transcode call that writes an opus conversion of a WAV file into a memory stream. On
 * success the stream's bytes are copied onto the result; when the result reports failure, null is
 * returned.
 */
using System.IO;
using MineTra.Contracts;
using DrameNix.Common.Components.OS;

namespace QuabeVia.Components.VoiceRecording
{
    public class CodecService  : ICodecService
    {
        private readonly IC9TranscodeService _c9TranscodeService;

        public CodecService(ISystemIOService systemIoService,
            IC9TranscodeService c9TranscodeService)
        {
            _c9TranscodeService = c9TranscodeService;
        }
        
        public C9ConvertResult ConvertC9WavToOpus(string path, bool enableLoudNormFilter, string comment)
        {
            var memStream = new MemoryStream();
            var result = _c9TranscodeService.ConvertC9WavToOpus(path, memStream, enableLoudNormFilter, comment);
            if (result.Success)
            {
                result.Bytes = memStream.ToArray();
                return result;
            }
            return null;
        }
    }
}
