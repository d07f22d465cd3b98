// Stands in for ICodecService, which no part holds: what CodecService offers its callers.
namespace QuabeVia.Components.VoiceRecording
{
    using MineTra.Contracts;

    public interface ICodecService
    {
        C9ConvertResult ConvertC9WavToOpus(string path, bool enableLoudNormFilter, string comment);
    }
}
