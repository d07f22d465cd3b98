/*
 * Plays a wave file once or repeatedly on a chosen DirectSound device through NAudio, using a
 * device list built at construction. Callers load a file and device with SoundLocation, may set a
 * volume, then call Play or PlayLooping. Each of these stops any current output, frees the reader
 * kept from the previous file and builds a fresh DirectSoundOut on the selected device's Guid.
 * Audio flows from a WaveFileReader through a LoopStream, whose looping flag chooses between one
 * pass and endless repeat, into a WaveChannel32 that applies the volume. Errors during play, stop
 * and dispose are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using DrameNix.Common.Components.Logging;
using DrameNix.Contracts;
using NAudio.Wave;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.Ringer
{
    public class AudioPlayer : IAudioPlayer
    {
        private static readonly ILogService _logService = LogService.Instance;

        /// <summary>
        /// A value of -1 means no usable device: Play and PlayLooping then return after resetting
        /// the stream, without creating an output.
        /// </summary>
        private int _devIndex = -1;

        private string _fileName;

        private LoopStream _loopStream;

        /// <summary>
        /// The previous reader and stream are kept until the next Play or PlayLooping, so switching
        /// files never disposes a stream that is still being played.
        /// </summary>
        private LoopStream _previousLoopStream;

        private WaveFileReader _waveFileReader;
        private WaveFileReader _previousWaveFileReader;

        /// <summary>
        /// Recreated on every Play and PlayLooping and set to null by DisposeOutput and Dispose;
        /// null means no output currently exists.
        /// </summary>
        private NAudio.Wave.DirectSoundOut _output;

        /// <summary>
        /// Set to false when playback starts, and back to true by OnPlaybackStopped when NAudio
        /// raises PlaybackStopped on the output.
        /// </summary>
        private bool _playbackStopped = true;

        private int _deviceIndex;

        /// <summary>
        /// Null until SetVolume receives an in-range value; while it is null, WaveChannel32 is
        /// built without an explicit volume.
        /// </summary>
        private float? _volume;

        /// <summary>
        /// Index i in AudioDeviceNames and in AudioDeviceGuids describes the same device, because
        /// both lists are appended together here and in AddAudioDevice. GetIndex, GetIndexByGuid
        /// and the playback methods all rely on that pairing.
        /// </summary>
        public AudioPlayer()
        {
            foreach (DirectSoundDeviceInfo device in DirectSoundOut.Devices)
            {
                AudioDeviceNames.Add(device.Description);
                AudioDeviceGuids.Add(device.Guid);
            }
        }

        public List<string> AudioDeviceNames { get; } = new List<string>();

        public List<Guid> AudioDeviceGuids { get; } = new List<Guid>();

        /// <summary>
        /// Ignores null and any device whose Guid is already listed, so repeated calls never create
        /// a second index for one device.
        /// </summary>
        public void AddAudioDevice(DirectSoundDeviceInfo directSoundDeviceInfo)
        {
            if (directSoundDeviceInfo == null)
            {
                return;
            }

            if (!AudioDeviceGuids.Contains(directSoundDeviceInfo.Guid))
            {
                AudioDeviceNames.Add(directSoundDeviceInfo.Description);
                AudioDeviceGuids.Add(directSoundDeviceInfo.Guid);
            }
        }

        /// <summary>
        /// Both read from the current output: with no output, PlaybackState is an empty string and
        /// Playing is false.
        /// </summary>
        public string PlaybackState => _output != null ? Convert.ToString(_output.PlaybackState) : string.Empty;
        public bool Playing => _output != null && _output.PlaybackState == NAudio.Wave.PlaybackState.Playing;

        public string Filename => _fileName;

        public int DevIndex => _devIndex;

        public float? Volume => _volume;

        /// <summary>
        /// Stops playback if it is running, then releases the current stream and reader and any
        /// previous pair that was kept. HandleProcessCorruptedStateExceptions lets the
        /// AccessViolationException catch take effect on .NET Framework. Every exception is logged
        /// and swallowed, and one thrown part way through skips the remaining releases in this
        /// call.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void Dispose()
        {
            try
            {
                if (_output != null)
                {
                    if (_output.PlaybackState == NAudio.Wave.PlaybackState.Playing)
                    {
                        Stop();
                    }

                    _output = null;
                }

                if (_loopStream != null)
                {
                    _loopStream.Flush();
                    _loopStream.Dispose();

                    _loopStream = null;
                }

                if (_waveFileReader != null)
                {
                    _waveFileReader.Dispose();
                    _waveFileReader = null;
                }

                _previousLoopStream?.Dispose();
                _previousLoopStream = null;
                _previousWaveFileReader?.Dispose();
                _previousWaveFileReader = null;
            }
            catch (AccessViolationException avEx)
            {
                _logService.Error(avEx, "Unable to dispose audio player due to access violation.");
            }
            catch (NAudio.MmException naudioEx)
            {
                _logService.Error(naudioEx, "Unable to dispose audio player due to Naudio exception.");
            }
            catch (SystemException sysEx)
            {
                _logService.Error(sysEx, "Unable to dispose audio player due to system exception.");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to dispose audio player.");
            }
        }

        /// <summary>
        /// Loads a file and selects a device; a call with the same file and device as last time
        /// does nothing. Otherwise the current reader and loop stream are either kept as the
        /// previous pair or disposed, and a new LoopStream, looping by default, wraps the new
        /// reader.
        /// </summary>
        public void SoundLocation(string filename, int devIndex)
        {
            if (filename == _fileName && devIndex == _devIndex)
            {
                return;
            }

            // The new reader is opened first, so a file that cannot be read leaves the current
            // sound as it was.
            var waveFileReader = new WaveFileReader(filename);
            _fileName = filename;

            // A current sound never played since the previous ones were kept is disposed at once.
            if (_previousWaveFileReader != null)
            {
                _loopStream?.Dispose();
                _waveFileReader?.Dispose();
            }
            else
            {
                _previousWaveFileReader = _waveFileReader;
                _previousLoopStream = _loopStream;
            }

            _waveFileReader = waveFileReader;
            _loopStream = new LoopStream(_waveFileReader);

            // Every value below the count passes, negatives included. With 3 devices, 5 leaves the
            // old index in place, while -1 is stored and later makes Play and PlayLooping return
            // without output.
            if (devIndex < AudioDeviceGuids.Count()) //only change device index if selection is valid
            {
                _devIndex = devIndex;
            }
        }

        /// <summary>
        /// Returns the first device whose description contains deviceName as a case-sensitive
        /// substring, or -1. With names "Speakers (USB)" and "USB Headset", "USB" returns 0.
        /// </summary>
        public int GetIndex(string deviceName)
        {
            for (int i = 0; i < AudioDeviceNames.Count(); i++)
            {
                if (AudioDeviceNames[i].Contains(deviceName))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Compares against the brace-wrapped "B" format while ignoring case, so a Guid string
        /// given without braces never matches and yields -1.
        /// </summary>
        public int GetIndexByGuid(string deviceGuid)
        {
            for (int i = 0; i < AudioDeviceGuids.Count(); i++)
            {
                if (string.Equals(AudioDeviceGuids[i].ToString("B"), deviceGuid, StringComparison.InvariantCultureIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            _playbackStopped = true;
        }

        /// <summary>
        /// Plays the loaded file once, and needs SoundLocation to have run first, because the loop
        /// stream is used without a null check. Any running output is stopped before the kept
        /// previous reader and stream are disposed, so no output is still reading from them. With
        /// looping off, LoopStream.Read returns a short count at the file end and playback
        /// finishes.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void Play()
        {
            if (_output != null)
            {
                Stop();
            }

            _previousWaveFileReader?.Dispose();
            _previousWaveFileReader = null;

            _previousLoopStream?.Dispose();
            _previousLoopStream = null;

            _loopStream.EnableLooping = false;
            _loopStream.Position = 0;

            if (!_playbackStopped && _playbackStopped)
            {
                return;
            }

            // Cleared before the device check, so it reads false even when no output is created
            // because the index is -1.
            _playbackStopped = false;

            if (_devIndex < 0)
            {
                return;
            }

            // Stop only acts while playing, so this also stops and detaches a paused or finished
            // output before it is replaced.
            DisposeOutput();

            // Failures are logged and not rethrown, so a caller gets no signal that nothing is
            // playing.
            try
            {
                _output = new DirectSoundOut(AudioDeviceGuids[_devIndex]);

                _output.PlaybackStopped -= OnPlaybackStopped;
                _output.PlaybackStopped += OnPlaybackStopped;

                if (_output != null)
                {
                    if (_volume.HasValue)
                    {
                        // WaveChannel32 receives the stream, the stored volume and a pan of 0,
                        // which is centred.
                        _output.Init(new WaveChannel32(_loopStream, _volume.Value, 0));
                        //wavevolume should be between zero and one
                    }
                    else
                    {
                        _output.Init(new WaveChannel32(_loopStream));
                    }

                    _output.PlaybackStopped += OnPlaybackStopped;
                    _output.Play();
                }
            }
            catch (AccessViolationException avEx)
            {
                _logService.Error(avEx, "Unable to play due to access violation.");
            }
            catch (NAudio.MmException naudioEx)
            {
                _logService.Error(naudioEx, "Unable to play due to Naudio exception.");
            }
            catch (SystemException sysEx)
            {
                _logService.Error(sysEx, "Unable to play due to system exception.");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to play.");
            }
            finally
            {
                if (_output != null)
                {
                    _output.PlaybackStopped -= OnPlaybackStopped;
                }
            }
        }

        /// <summary>
        ///     Sets the playback volume on the output.
        /// </summary>
        /// <param name="volume">Volume between zero and one(0.0 to 1.0).</param>
        public void SetVolume(float volume)
        {
            if (volume >= 0f && volume <= 1f)
            {
                _volume = volume;
            }
        }

        /// <summary>
        /// Same sequence as Play, but with looping on: LoopStream rewinds to position 0 at each end
        /// of file, and the sound repeats until Stop or Dispose.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void PlayLooping()
        {
            if (_output != null)
            {
                Stop();
            }

            _previousWaveFileReader?.Dispose();
            _previousWaveFileReader = null;

            _previousLoopStream?.Dispose();
            _previousLoopStream = null;

            _loopStream.EnableLooping = true;
            _loopStream.Position = 0;

            if (!_playbackStopped && _playbackStopped)
            {
                return;
            }

            _playbackStopped = false;

            if (_devIndex < 0)
            {
                return;
            }

            DisposeOutput();

            try
            {
                _output = new DirectSoundOut(AudioDeviceGuids[_devIndex]);

                _output.PlaybackStopped += OnPlaybackStopped;

                if (_output != null)
                {
                    _output.Init(_volume.HasValue ? new WaveChannel32(_loopStream, (float)_volume, 0) : new WaveChannel32(_loopStream));
                    _output.Play();
                }
            }
            catch (AccessViolationException avEx)
            {
                _logService.Error(avEx, "Unable to play in loop due to access violation.");
            }
            catch (NAudio.MmException naudioEx)
            {
                _logService.Error(naudioEx, "Unable to play in loop due to Naudio exception.");
            }
            catch (SystemException sysEx)
            {
                _logService.Error(sysEx, "Unable to play in loop due to system exception.");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to play in loop.");
            }
        }

        /// <summary>
        /// Stops and detaches the output, and clears the field even when Stop throws, so the next
        /// Play always builds a fresh DirectSoundOut.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void DisposeOutput()
        {
            if (_output == null)
            {
                return;
            }

            try
            {
                _output.Stop();
                _output.PlaybackStopped -= OnPlaybackStopped;
            }
            catch (AccessViolationException avEx)
            {
                _logService.Error(avEx, "Unable to dispose audio player due to access violation.");
            }
            catch (NAudio.MmException naudioEx)
            {
                _logService.Error(naudioEx, "Unable to dispose audio player due to Naudio exception.");
            }
            catch (SystemException sysEx)
            {
                _logService.Error(sysEx, "Unable to dispose audio player due to system exception.");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to dispose audio player.");
            }

            _output = null;
        }

        /// <summary>
        /// Acts only while the output is Playing; a paused or already stopped output is left
        /// untouched.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void Stop()
        {
            if (_output == null || _output.PlaybackState != NAudio.Wave.PlaybackState.Playing)
                return;
            // Looping is switched off before the output stops, so a Read in progress ends at the
            // file end instead of wrapping. Rewinding means the next start begins at the first
            // sample.
            try
            {
                _loopStream.EnableLooping = false; //important for properly stopping the player
                _loopStream.Position = 0;
                _output.Stop();
            }
            catch (AccessViolationException avEx)
            {
                _logService.Error(avEx, "Unable to stop player due to access violation.");
            }
            catch (NAudio.MmException naudioEx)
            {
                _logService.Error(naudioEx, "Unable to stop player due to Naudio exception.");
            }
            catch (SystemException sysEx)
            {
                _logService.Error(sysEx, "Unable to stop player due to system exception.");
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Unable to stop audio player.");
            }
        }
    }
}
