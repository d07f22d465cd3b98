/*
 * Loads an audio profile from a saved DTO, reads device names and ids per target, clamps noise
 * levels on load and compares the profile with DTOs to decide whether it changed.
 */
using System;
using DrameNix.Common.Components.Audio;
using MineTra.Contracts;
using Xunit;

namespace DrameNix.Tests.Common
{
    // A saved audio profile is loaded, read per device target and saved back.
    public class AudioProfileTests
    {
        /// <summary>
        /// The saved DTO has one input device and one right output device, each with a name and an
        /// id, and noise levels that default to 1.
        /// </summary>
        private static AudioProfileDTO Saved(int mic = 1, int left = 1, int right = 1) => new AudioProfileDTO
        {
            Id = Guid.NewGuid(), ProfileName = "Desk", HandsetInputDevice = "Left in", HandsetInputDeviceGuid = "l-in",
            HandsetRightOutputDevice = "Right out", HandsetRightOutputDeviceGuid = "r-out",
            MicrophoneNoiseReduction = mic, HandsetLeftNoiseReduction = left, HandsetRightNoiseReduction = right
        };

        [Fact]
        public void SavedProfileLoadsAndSavesBackUnchanged()
        {
            var saved = Saved();
            var profile = new AudioProfile(saved, false);

            // The left handset with true reads the input device name; the right handset with false
            // reads the output device id.
            Assert.Equal("Left in", profile.GetDeviceName(AudioDeviceTarget.HandsetLeft, true));
            Assert.Equal("r-out", profile.GetDeviceId(AudioDeviceTarget.HandsetRight, false));
            Assert.False(profile.IsDirty(profile.ToDto()));
            Assert.False(profile.IsDirty(saved));
            // None has no noise level, so asking for it throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => profile.GetNoiseReductionLevel(AudioDeviceTarget.None));
        }

        [Theory]
        [InlineData(2, 0, 0, false, 1, 0, 0)]   // microphone HIGH only where supported
        [InlineData(2, 2, 2, true, 2, 1, 1)]    // one channel at most stays HIGH
        [InlineData(1, 2, 2, true, 1, 2, 1)]
        [InlineData(99, 0, -5, true, 1, 0, 1)]  // undefined levels become 1
        public void NoiseLevelsAreClampedOnLoad(int mic, int left, int right, bool highSupported, int expMic, int expLeft, int expRight)
        {
            // Traced for the second row: all three at 2 with HIGH supported keeps the microphone
            // at 2 and drops both handsets to 1. In the third row the microphone is 1, so the left
            // handset keeps 2 and the right handset drops to 1.
            var profile = new AudioProfile(Saved(mic, left, right), highSupported);

            Assert.Equal((expMic, expLeft, expRight), (profile.MicrophoneNoiseReduction, profile.HandsetLeftNoiseReduction, profile.HandsetRightNoiseReduction));
        }

        [Fact]
        public void DeviceCountsAsChangedOnlyWhenIdAndNameDiffer()
        {
            var profile = new AudioProfile(Saved(), false);

            profile.HandsetInputDeviceGuid = "other";
            Assert.False(profile.IsDirty(Saved()));
            profile.HandsetInputDevice = "Other";
            Assert.True(profile.IsDirty(Saved()));
        }
    }
}
