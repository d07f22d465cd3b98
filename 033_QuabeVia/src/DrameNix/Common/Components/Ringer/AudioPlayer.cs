/*
 * Plays WAV files on a chosen DirectSound device, once or in a loop. The constructor lists the
 * system's DirectSound devices into two parallel lists, so one index picks both a description and
 * the Guid used to open that device. SoundLocation opens the file and wraps it in a LoopStream.
 * Play and PlayLooping then stop the current output, build a fresh DirectSoundOut for the stored
 * device index and feed it the stream through WaveChannel32 with the optional volume.
 * SoundLocation must run first, because the device index starts at -1 and the loop stream is null
 * until then.
 */
using NAudio.Wave;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;

namespace DrameNix.Common.Components.Ringer
{
    public class AudioPlayer : IAudioPlayer, IDisposable
    {
        private static readonly C9Logging.Contracts.ILogService _logService = DrameNix.Common.Components.Logging.LogService.Instance;

        /// <summary>
        /// Position i here matches position i in AudioDeviceGuids. The constructor and
        /// AddAudioDevice always add to both lists together, and the device index given to
        /// SoundLocation refers to this order.
        /// </summary>
        public List<string> AudioDeviceNames { get; }

        public List<Guid> AudioDeviceGuids { get; }

        public AudioPlayer()
        {
            AudioDeviceNames = new List<string>();
            AudioDeviceGuids = new List<Guid>();
            // Devices are listed in the order DirectSoundOut.Devices enumerates them, and that
            // order fixes the indices callers use.
            foreach (DirectSoundDeviceInfo waveOutDevice in DirectSoundOut.Devices)
            {
                AudioDeviceNames.Add(waveOutDevice.Description);
                AudioDeviceGuids.Add(waveOutDevice.Guid);
            }
        }

        public void AddAudioDevice(DirectSoundDeviceInfo directSoundDeviceInfo)
        {
            if (directSoundDeviceInfo == null)
                return;

            // Duplicates are detected by Guid only, so a second device with the same description
            // is still added.
            if (!AudioDeviceGuids.Contains(directSoundDeviceInfo.Guid))
            {
                AudioDeviceNames.Add(directSoundDeviceInfo.Description);
                AudioDeviceGuids.Add(directSoundDeviceInfo.Guid);
            }
        }

        /// <summary>
        /// Convert.ToString on a null nullable gives an empty string when no output has been
        /// created.
        /// </summary>
        public string PlaybackState => Convert.ToString(_output?.PlaybackState);

        public bool Playing => _output != null && _output.PlaybackState == NAudio.Wave.PlaybackState.Playing;

        public string Filename => _fileName;

        public int DevIndex => _devIndex;

        public float? Volume => _volume;

        [HandleProcessCorruptedStateExceptions]
        public void Dispose()
        {
            // Every failure is logged and swallowed. The HandleProcessCorruptedStateExceptions
            // attribute lets the AccessViolationException handler run on .NET Framework.
            try
            {
                if (_output != null)
                {
                    // Only a playing output is stopped. The output field is cleared before the
                    // streams are disposed, so it no longer reads from them.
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
                // The pair kept by SoundLocation is released too, for the case where neither Play
                // nor PlayLooping ran after the last file change.
                _previousLoopStream?.Dispose();
                _previousLoopStream = null;
                _previousWaveFileReader?.Dispose();
                _previousWaveFileReader = null;
            }
            catch (AccessViolationException ave) { _logService.Error(ave, $"Unable to dispose audio player due to access violation."); }
            catch (NAudio.MmException nAudioEx) { _logService.Error(nAudioEx, $"Unable to dispose audio player due to Naudio exception."); }
            catch (SystemException sysEx) { _logService.Error(sysEx, $"Unable to dispose audio player due to system exception."); }
            catch (Exception ex) { _logService.Error(ex, $"Unable to dispose audio player."); }
        }

        /// <summary>
        /// Calling it again with the same file and device does nothing. Otherwise the current
        /// reader and loop stream are kept as the previous ones and only disposed by the next Play
        /// or PlayLooping (a current one never played is disposed at once if previous ones are
        /// already kept), so a new sound can be loaded while the old one is still playing.
        /// </summary>
        public void SoundLocation(string filename, int devIndex)
        {
            // Returning early keeps the current streams and their position untouched.
            if (filename == _fileName && devIndex == _devIndex)
            {
                return;
            }
            // The reader is opened before any field changes. A missing or unreadable file
            // therefore throws out of this method and leaves the previous sound in place.
            var waveFileReader = new WaveFileReader(filename);
            _fileName = filename;
            _devIndex = devIndex;
            // Traced from a fresh player: SoundLocation calls for A, then B, then C with no Play
            // in between keep A as the previous pair, dispose B and make C current.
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
            if (devIndex < AudioDeviceGuids.Count())
            {
                _devIndex = devIndex;
            }
        }

        /// <summary>
        /// Matches by case-sensitive substring and returns the first hit, so "Speakers" finds a
        /// device described as "Speakers (USB Audio)". Returns -1 when nothing matches.
        /// </summary>
        public int GetIndex(string deviceName)
        {
            for (int z = 0; z < AudioDeviceNames.Count(); ++z)
            {
                if (AudioDeviceNames[z].Contains(deviceName))
                    return z;
            }

            return -1;
        }
        public int GetIndexByGuid(string deviceGuid)
        {
            for (int z = 0; z < AudioDeviceGuids.Count(); ++z)
            {
                // The "B" format writes the Guid inside braces, so the argument must include the
                // braces to match. Letter case is ignored.
                if (AudioDeviceGuids[z].ToString("B").Equals(deviceGuid, StringComparison.InvariantCultureIgnoreCase))
                    return z;
            }

            return -1;
        }

        void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            _playbackStopped = true;
        }

        [HandleProcessCorruptedStateExceptions]
        public void Play()
        {
            if (_output != null) Stop();
            // The previous pair from SoundLocation is released only after the old output has been
            // stopped above.
            _previousWaveFileReader?.Dispose();
            _previousWaveFileReader = null;
            _previousLoopStream?.Dispose();
            _previousLoopStream = null;
            // Looping is switched off and the stream rewound, so each Play starts from the
            // beginning and ends at the end of the file.
            _loopStream.EnableLooping = false;
            _loopStream.Position = 0;
            if (_playbackStopped || !_playbackStopped)
            {
                _playbackStopped = false;
                // A negative index, the value before any SoundLocation call, means no device is
                // chosen, and nothing is played.
                if (_devIndex >= 0)
                {
                    DisposeOutput();
                    try
                    {
                        // An index at or beyond the end of the device list throws here. The
                        // exception is caught and logged below, and Play then returns without
                        // sound.
                        _output = new DirectSoundOut(AudioDeviceGuids[_devIndex]);
                        _output.PlaybackStopped -= OnPlaybackStopped;
                        _output.PlaybackStopped += OnPlaybackStopped;
                        if (_output != null)
                        {
                            // A stored volume is passed to WaveChannel32 with pan 0, the centre.
                            // Without one, WaveChannel32 uses its own default level.
                            if (_volume.HasValue)
                                _output.Init(new WaveChannel32(_loopStream, (float)_volume, 0));
                            else
                                _output.Init(new WaveChannel32(_loopStream));
                            _output.PlaybackStopped += OnPlaybackStopped;
                            _output.Play();
                        }
                    }
                    catch (AccessViolationException ave) { _logService.Error(ave, $"Unable to play due to access violation."); }
                    catch (NAudio.MmException nAudioEx) { _logService.Error(nAudioEx, $"Unable to play due to Naudio exception."); }
                    catch (SystemException sysEx) { _logService.Error(sysEx, $"Unable to play due to system exception."); }
                    catch (Exception ex) { _logService.Error(ex, $"Unable to play."); }
                    finally
                    {
                        if (_output != null)
                            _output.PlaybackStopped -= OnPlaybackStopped;
                    }
                }
            }
        }

        /// <summary>
        /// Values outside 0 to 1 are ignored, so 1.5 leaves the last volume in place. A new value
        /// only takes effect on the next Play or PlayLooping, since the running channel is not
        /// changed.
        /// </summary>
        public void SetVolume(float volume)
        {
            if (volume >= 0 && volume <= 1)
                _volume = volume;
        }

        [HandleProcessCorruptedStateExceptions]
        public void PlayLooping()
        {
            // Like Play, this stops the running output before disposing the previous streams.
            if (_output != null) Stop();
            _previousWaveFileReader?.Dispose();
            _previousWaveFileReader = null;
            _previousLoopStream?.Dispose();
            _previousLoopStream = null;
            // With looping on, LoopStream rewinds to the start whenever the file ends, so output
            // continues until Stop or another play call.
            _loopStream.EnableLooping = true;
            _loopStream.Position = 0;
            if (_playbackStopped || !_playbackStopped)
            {
                _playbackStopped = false;
                if (_devIndex >= 0)
                {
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
                    catch (AccessViolationException ave) { _logService.Error(ave, $"Unable to play in loop due to access violation."); }
                    catch (NAudio.MmException nAudioEx) { _logService.Error(nAudioEx, $"Unable to play in loop due to Naudio exception."); }
                    catch (SystemException sysEx) { _logService.Error(sysEx, $"Unable to play in loop due to system exception."); }
                    catch (Exception ex) { _logService.Error(ex, $"Unable to play in loop."); }
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        private void DisposeOutput()
        {
            // Stops the output whatever its state and unsubscribes the handler. Failures are
            // logged, and the field is cleared even when Stop throws, so a new output can be
            // built.
            if (_output != null)
            {
                try
                {
                    _output.Stop();
                    _output.PlaybackStopped -= OnPlaybackStopped;
                }
                catch (AccessViolationException ave) { _logService.Error(ave, $"Unable to dispose audio player due to access violation."); }
                catch (NAudio.MmException nAudioEx) { _logService.Error(nAudioEx, $"Unable to dispose audio player due to Naudio exception."); }
                catch (SystemException sysEx) { _logService.Error(sysEx, $"Unable to dispose audio player due to system exception."); }
                catch (Exception ex) { _logService.Error(ex, $"Unable to dispose audio player."); }
                _output = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public void Stop()
        {
            if (_output == null)
                return;

            // Only a playing output is touched. A paused or stopped output is left as it is, and
            // the field stays set.
            if (_output.PlaybackState == NAudio.Wave.PlaybackState.Playing)
            {
                try
                {
                    _loopStream.EnableLooping = false;
                    _loopStream.Position = 0;
                    _output.Stop();

                }
                catch (AccessViolationException ave) { _logService.Error(ave, $"Unable to stop player due to access violation."); }
                catch (NAudio.MmException nAudioEx) { _logService.Error(nAudioEx, $"Unable to stop player due to Naudio exception."); }
                catch (SystemException sysEx) { _logService.Error(sysEx, $"Unable to stop player due to system exception."); }
                catch (Exception ex) { _logService.Error(ex, $"Unable to stop audio player."); }
            }
        }

        private LoopStream _loopStream;
        private DirectSoundOut _output;
        private WaveFileReader _waveFileReader;
        private float? _volume = null;
        private LoopStream _previousLoopStream;
        private WaveFileReader _previousWaveFileReader;

        private string _fileName;
        private int _deviceIndex;
        /// <summary>
        /// Stays at -1 until SoundLocation stores a device index. Play and PlayLooping do nothing
        /// while it is negative.
        /// </summary>
        private int _devIndex = -1;

        private bool _playbackStopped = true;

    }

    /// <summary>
    /// Wraps a WaveStream and can restart it from position 0 when it runs out. The source's format,
    /// length and position are reported unchanged.
    /// </summary>
    public class LoopStream : WaveStream
    {

        readonly WaveStream _sourceStream;

        public LoopStream(WaveStream sourceStream)
        {
            _sourceStream = sourceStream;
            EnableLooping = true;
        }

        public bool EnableLooping { get; set; }

        public override WaveFormat WaveFormat => _sourceStream.WaveFormat;

        public override long Length => _sourceStream.Length;

        public override long Position
        {
            get => _sourceStream.Position;
            set => _sourceStream.Position = value;
        }

        /// <summary>
        /// Keeps reading until count bytes are filled, rewinding the source at its end while
        /// looping is on. Example: a count of 4096 with 1000 bytes left reads 1000, the next read
        /// returns 0, the source rewinds, and 3096 more bytes come from the start, giving 4096.
        /// With looping off, the same call returns 1000.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            int totalBytesRead = 0;

            while (totalBytesRead < count)
            {
                int bytesRead = _sourceStream.Read(buffer, offset + totalBytesRead, count - totalBytesRead);
                if (bytesRead == 0 || _sourceStream.Position > _sourceStream.Length)
                {
                    // A source at position 0 that yields nothing would rewind forever, so that
                    // case also ends the read.
                    if (_sourceStream.Position == 0 || !EnableLooping)
                    {
                        // something wrong with the source stream
                        break;
                    }
                    // loop
                    _sourceStream.Position = 0;
                }
                totalBytesRead += bytesRead;
            }
            return totalBytesRead;
        }
    }
}
