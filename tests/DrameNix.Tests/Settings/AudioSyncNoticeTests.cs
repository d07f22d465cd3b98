using DrameNix.Common.Components.Audio;
using QuabeVia.Components.Settings.AudioWizardNew;
using Xunit;

namespace DrameNix.Tests.Settings
{
    public class AudioSyncNoticeTests
    {
        /// <summary>
        /// The audio profile strategies add a flag for each microphone side they set to the Windows
        /// default or could not set; the audio device manager shows the notice for the sum.
        /// </summary>
        [Theory]
        [InlineData(SyncResult.MicInput | SyncResult.MicOutput, "Your Microphone device's input and output are set to the system's default")]
        [InlineData(SyncResult.MicInput, "Your Microphone device's input is set to the system's default")]
        [InlineData(SyncResult.MicInputFailed | SyncResult.MicOutputFailed, "No audio devices available")]
        [InlineData(SyncResult.MicOutputFailed, "Your Microphone device's output is not available")]
        [InlineData(SyncResult.NoAudioChange, "")]
        public void TheStrategiesResultsGiveTheirNotice(SyncResult result, string notice)
        {
            Assert.Equal(notice, NotificationMessage.Get(result));
        }
    }
}
