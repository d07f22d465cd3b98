/*
 * Registers the voice recording pipeline with the dependency builder: the recording service, the
 * uploader and the processors it drives, plus codec, checksum, file collection, status, upload and
 * recording indicator services. Every registration is a single shared instance, so the processors
 * the uploader resolves are the same objects that any other consumer receives.
 */
using DrameNix.Common;
using DrameNix.Common.Components.VoiceRecording;

namespace QuabeVia.Components.VoiceRecording
{
    public class VoiceRecordingModule : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            // Building this service also builds the uploader it takes in its constructor. The
            // uploader's processors stay unbuilt at that point, because it receives them as Lazy
            // wrappers.
            builder.RegisterType<VoiceRecordingService>().As<IVoiceRecordingService>().SingleInstance().AutoActivate();
            
            builder.RegisterType<RecordingUploader>().As<IRecordingUploader>().SingleInstance();
            // The uploader reaches this wave processor through Lazy, so the single instance is
            // created on the first Initialize rather than when the uploader is built.
            builder.RegisterType<C9WavFileProcessor>().As<IC9WaveFileProcessor>().SingleInstance();
            builder.RegisterType<LocalRecordingProcessor>().As<ILocalRecordingProcessor>().SingleInstance();
            builder.RegisterType<CloudUploadProcessor>().As<ICloudUploadProcessor>().SingleInstance();
            builder.RegisterType<RecordingCleanupProcessor>().As<IRecordingCleanupProcessor>().SingleInstance();
            builder.RegisterType<RecordingQueueProcessor>().As<IRecordingQueueProcessor>().SingleInstance();
            builder.RegisterType<CodecService>().As<ICodecService>().SingleInstance();
            builder.RegisterType<LocalUploadService>().As<ILocalUploadService>().SingleInstance();
            // The checksum types live in another namespace and are fully qualified here, as are
            // the recording indicator types below.
            builder.RegisterType<DrameNix.Common.Components.Checksum.ChecksumService>().As<DrameNix.Common.Components.Checksum.IChecksumService>().SingleInstance();
            builder.RegisterType<BlockingFileCollection>().As<IBlockingFileCollection>().SingleInstance();
            builder.RegisterType<RecordingStatusService>().As<IRecordingStatusService>().SingleInstance();
            builder.RegisterType<CallRecordingUploadService>().As<ICallRecordingUploadService>().SingleInstance();

            builder.RegisterType<DrameNix.Common.Components.RecordingIndicator.RecordingIndicatorService>()
                .As<DrameNix.Common.Components.RecordingIndicator.IRecordingIndicatorService>()
                .SingleInstance();
        }
    }
}
