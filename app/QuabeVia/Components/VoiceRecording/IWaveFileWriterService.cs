// Stands in for IWaveFileWriterService, which no part holds: what WaveFileWriterService offers its callers.
namespace QuabeVia.Components.VoiceRecording
{
    public interface IWaveFileWriterService
    {
        bool Convert(string sourceFilePath, string destinationPath, int numChannels);
    }
}
