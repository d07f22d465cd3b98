/*
 * Registers WaveFileWriterService as the single shared IWaveFileWriterService instance when this
 * module loads.
 */
using DrameNix.Common;

namespace QuabeVia.Components.VoiceRecording
{
        public class VoiceRecordingModuleWpf : IC9ServiceModule
        {
            public void Load(C9DependencyBuilderHost builder)
            {
                builder.RegisterType<WaveFileWriterService>().As<IWaveFileWriterService>().SingleInstance();
            }
        }
}
