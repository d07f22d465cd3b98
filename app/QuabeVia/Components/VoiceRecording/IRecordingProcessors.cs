// Stands in for ICloudUploadProcessor, IRecordingCleanupProcessor, IRecordingQueueProcessor and
// IC9WaveFileProcessor, which no part holds: the processors as RecordingUploader uses them.
namespace QuabeVia.Components.VoiceRecording
{
    using System;
    using System.Collections.Generic;

    public interface ICloudUploadProcessor : IRecordingInitializer, IRecordingFileConvertedEventSubscriber
    {
    }

    public interface IRecordingCleanupProcessor : IRecordingInitializer
    {
    }

    public interface IRecordingQueueProcessor : IRecordingInitializer
    {
    }

    public interface IC9WaveFileProcessor : IRecordingInitializer
    {
        event EventHandler OnWavFileProcessed;

        IEnumerable<string> GetCurrentRecordingFolderContents();
    }
}
