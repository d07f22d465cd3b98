/*
 * Transcodes a recorded WAV file into Opus written to a caller-supplied stream, and reports
 * success plus optional speech durations. The transcoder is configured with a minimum duration,
 * optional loudness normalization and, when the login setting enables it, voice activity counting.
 * Transcode is then driven until it stops returning a positive status. Once the transcoder is
 * built, it is disposed and the output stream closed on every path, including failure.
 */
using C9Logging.Contracts;
using MineTra.Components.NativeAppBridge;
using MineTra.Contracts;
using DrameNix.Common.Components.ApplicationConfiguration;
using System;
using System.IO;

namespace MineTra.Components.Gateway
{
    public class C9TranscodeService : IC9TranscodeService
    {
        private static readonly int MIN_DURATION_MS = 100;

        private readonly ILogService _logService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;

        public C9TranscodeService(ILogService logService, IApplicationSettingsCacheService applicationSettingsCacheService)
        {
            _logService = logService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
        }

        public C9ConvertResult ConvertC9WavToOpus(string input, Stream output, bool enableLoudNormFilter, string comment)
        {
            var result = new C9ConvertResult();
            C9OpusTranscode transcode = new C9OpusTranscode(input, output, comment);
            try
            {
                transcode.SetMinDuration(MIN_DURATION_MS);
                if (enableLoudNormFilter)
                {
                    transcode.EnableLoudNormFilter(true);
                }
                int status = 0;
                bool isVoiceDurationDetect = _applicationSettingsCacheService.LoginSettings.VoiceDurationDetect;
                if (isVoiceDurationDetect)
                {
                    transcode.EnableVadDetection(true);
                }

                // The loop continues while the status is positive. A status of 0 ends it as
                // success, and a negative value ends it as failure without throwing.
                do
                {
                    status = transcode.Transcode();
                } while (status > 0);

                if (isVoiceDurationDetect)
                {
                    // Counters are read only after transcoding finishes. Index 0 becomes the
                    // transmitted duration and index 1 the received one. Any other length leaves
                    // both at their defaults and is only logged.
                    int[] vadCounter = transcode.GetVadCounter();
                    if (vadCounter.Length == 2)
                    {
                        result.TransmittedSpeechDuration = vadCounter[0];
                        result.ReceivedSpeechDuration = vadCounter[1];
                        _logService.Info($"Recording file {input}, vad count left: {vadCounter[0]}, vad count right: {vadCounter[1]}", Loggers.Core);
                    }
                    else
                    {
                        _logService.Info($"Recording file {input}, vad count is not 2, actual value ={vadCounter.Length}", Loggers.Core);
                    }
                }

                // A positive final result is only logged as a warning; Success still depends on
                // the loop status alone.
                if (transcode.GetResult() > 0)
                {
                    _logService.Warn($"Invalid recording file {input}, silent generated, transcoding result code: {transcode.GetResult()}");
                }

                result.Success = status == 0;
                return result;
            }
            catch (Exception ex)
            {
                // Exceptions are caught and reported as Success = false, so callers see failure
                // only through the result.
                _logService.Error(ex, "Failure in transcoding Opus file " + input);
                result.Success = false;
                return result;
            }
            finally
            {
                transcode.Dispose();
                // Closing the output here means the caller cannot read from or write to the stream
                // after this method returns.
                output.Close();
            }
        }


    }
}
