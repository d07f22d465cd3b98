/*
 * Watches the recording directory for .wav files in a background loop and turns each one into an
 * encoded recording. Each pass lists the matching files and skips any that are not yet ready.
 * Files whose name is already in either queue table are deleted. Every other file is converted to
 * a .lin file beside it, and that file goes to the codec service with the recording's metadata.
 * Both files are deleted only after encoding succeeds, and a failed conversion leaves the .wav for
 * a later pass after a one-minute pause. The loop runs until it is cancelled and logs any other
 * exception without stopping.
 */
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Extensions;
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace QuabeVia.Components.VoiceRecording
{
    public class WaveFileProcessor : AbstractFileProcessor, IWaveFileProcessor
    {
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();
        private readonly bool _isOpus;
        private readonly ICodecService _codecService;
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly IRecordingQueueDatabaseManager _recordingQueueDatabaseManager;
        private readonly IRecordingMetadataService _recordingMetadataService;
        private readonly IGatewayService _gatewayService;
        private readonly ITaskFactory _taskFactory;
        private readonly IWaveFileWriterService _waveFileWriterService;
        /// <summary>
        /// Supplies the number that Convert passes to both of its deletions for one file pair.
        /// </summary>
        private readonly Random _random = new Random();
        private const int ProcessWaitTimeOutSecsDefault = 5;
        private const int ProcessWaitTimeOutSecsInOfficeVdi = 15;
        /// <summary>
        /// Seconds handed to IsReady for each file: 15 when the gateway reports OfficeVdi mode, 5
        /// otherwise, chosen once in the constructor.
        /// </summary>
        private readonly int _processWaitTimeInOutSecs;

        /// <summary>
        /// The base class receives a case-insensitive pattern for names ending in .wav, so both
        /// call.wav and CALL.WAV are picked up.
        /// </summary>
        public WaveFileProcessor(
            IUserPreferenceCacheService userPreferenceCacheService,
            ISystemIOService systemIoService,
            IDatabaseQueueManager databaseQueueManager,
            IRecordingQueueDatabaseManager recordingQueueDatabaseManager,
            IRecordingMetadataService recordingMetadataService,
            ICodecService codecService,
            IRecordingLocationService recordingLocationService,
            ITaskFactory taskFactory,
            IWaveFileWriterService waveFileWriterService,
            IGatewayService gatewayService)
            : base(
                userPreferenceCacheService, 
                systemIoService,
                new Regex(".*\\.wav$", RegexOptions.IgnoreCase),
                recordingLocationService)
        {
            _waveFileWriterService = waveFileWriterService;
            _taskFactory = taskFactory;
            _codecService = codecService;
            // Read once here and used only to name the target format in the failure log; Encode is
            // given the preference as it stands at each call.
            _isOpus = UserPreferenceCacheService.Codec.OpusVad;
            _databaseQueueManager = databaseQueueManager;
            _recordingQueueDatabaseManager = recordingQueueDatabaseManager;
            _recordingMetadataService = recordingMetadataService;
            _gatewayService = gatewayService;
            _processWaitTimeInOutSecs = _gatewayService.GetVdiMode() == VdiMode.OfficeVdi ? ProcessWaitTimeOutSecsInOfficeVdi : ProcessWaitTimeOutSecsDefault;
        }

        public override void Initialize(string recordingPath)
        {
            // Counts matching files before the base initialization only to log the backlog size.
            var files = SystemIo.DirectoryEnumerateFiles(recordingPath).Count(p => FileNameRegex.IsMatch(p));
            Logger.Info($"Pending wav queue count={files}");

            base.Initialize(recordingPath);
        }

        protected override void OnThread()
        {
            var running = true;
            while (running)
            {
                try
                {
                    // Checked at the start of each pass; within a pass only the token-aware delays
                    // can react sooner.
                    if (CancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }

                    foreach (var path in SystemIo.DirectoryEnumerateFiles(RecordingDirectory).Where(p => FileNameRegex.IsMatch(p)))
                    {
                        // A file not ready within the wait is skipped on this pass and tried again
                        // on a later one.
                        if (!path.IsReady(_processWaitTimeInOutSecs))
                        {
                            continue;
                        }

                        // A name already present in a queue table means the recording was taken up
                        // before, so the .wav is removed instead of being encoded again.
                        if (InQueue(path))
                        {
                            TryDelete(path);
                            Logger.Info($"Recording file already exists in Retry Queue and is being deleted from file system. FileName={path.ToFileName()}");
                            continue;
                        }

                        if (Convert(path) == false)
                        {
                            Logger.Info($"Convert failed. Adding back FileName={path.ToFileName()} for .lin conversion");
                            // A failure pauses a full minute before the next file, and this
                            // includes a too-large file that ConvertLinToWav has just deleted.
                            _taskFactory.Delay(TimeSpan.FromMilliseconds(60000), CancellationTokenSource.Token).WaitAndHandleException();
                        }
                    }

                    _taskFactory.Delay(TimeSpan.FromMilliseconds(5000), CancellationTokenSource.Token).WaitAndHandleException();
                }
                catch (OperationCanceledException ex)
                {
                    Logger.Info(ex, "Wav queue consumption cancelled.");

                    // Only cancellation ends the loop; any other exception is logged below and the
                    // next pass starts.
                    running = false;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"Wav queue error. message=\"{ex.Message}\"");
                }
            }
        }

        private bool Convert(string fileName)
        {
            var tempRandomValue = _random.Next();
            // Two channels when stereo recording is on, one otherwise; the same count drives both
            // the .lin conversion and the encoder.
            var numChannels = UserPreferenceCacheService.General.VoiceRecordingStereo ? 2 : 1;
            // Example: C:\rec\call1.wav becomes C:\rec\call1.lin in the same folder.
            var newFileName = SystemIo.PathChangeExtension(fileName, ".lin");
            if (!ConvertLinToWav(fileName, newFileName, numChannels))
            {
                return false;
            }

            // Metadata is looked up by the original .wav path, before either file is deleted.
            var metadata = _recordingMetadataService.GetMetadata(fileName, "^|^");

            // Convert created wav file to opus or m4a
            if (_codecService.Encode(newFileName, UserPreferenceCacheService.Codec.OpusVad, UserPreferenceCacheService.General.VoiceRecordingAgc, numChannels, metadata))
            {
                // We don't need the wav anymore, ignore errors
                TryDelete(newFileName, tempRandomValue);
                // Encoding succeeded, so the source .wav goes too; once it is removed, the next
                // scan no longer lists this recording.
                TryDelete(fileName, tempRandomValue);

                return true;
            }

            // Conversion to the destination format failed
            var format = _isOpus ? "OPUS" : "M4A";

            // The .wav stays on disk so the next scan retries it; the .lin file written above is
            // not removed here either.
            Logger.Error($"FAILED to convert to {format}. Wav file will not be deleted. FileName={fileName.ToFileName()}");

            return false;
        }

        private bool ConvertLinToWav(string sourceFilePath, string destinationPath, int numChannels)
        {
            // A file that is gone since the scan returns false, which the loop then logs as a
            // failed conversion.
            if (!SystemIo.FileExists(sourceFilePath))
            {
                return false;
            }

            // Size in bytes decides the path: above 60,000,000 the file is deleted and never
            // converted, while 60,000,000 exactly or less goes on to conversion.
            var size = SystemIo.FileInfoLength(sourceFilePath);
            Logger.Info($"File length={size}. Start conversion .wav to .lin FileName={sourceFilePath.ToFileName()}");

            // WAV files up to 60mb will be converted, otherwise they will be deleted.
            if (size > 60000000)
            {
                try
                {
                    SystemIo.FileDelete(sourceFilePath);
                    Logger.Info($"FAILED WAV file too large it is being deleted. FileName={sourceFilePath.ToFileName()}, file length={size}");
                }
                catch (IOException ioe)
                {
                    Logger.Error(ioe, $"FAILED to delete large WAV file. FileName={sourceFilePath.ToFileName()}");
                }

                // Returns false whether or not the delete worked; if it failed, the file is found
                // again on the next scan.
                return false;
            }

            // The writer service produces the file at destinationPath, and its result becomes this
            // method's result.
            return _waveFileWriterService.Convert(sourceFilePath, destinationPath, numChannels);
        }

        private bool InQueue(string path)
        {
            // Starts false, so if either query throws, the file is not reported as queued and the
            // caller does not delete it.
            var exists = false;
            var justFileName = SystemIo.PathGetFileNameWithoutExtension(path);

            try
            {
                // The name is passed as a parameter and matched as plain text, whole: a queued path
                // counts only where its file name is this name plus an extension, so a name inside
                // a longer queued name does not.
                exists = _recordingQueueDatabaseManager.Query<int>("SELECT Count(Id) FROM RecordingFileQueue WHERE instr(Path, '\\' || @justFileName || '.') > 0", new { justFileName }).First() > 0;
                if (!exists)
                {
                    // Consulted only when the first table has no match; here FileName must begin
                    // with the name and a dot, so call1.opus matches while xcall1.opus and
                    // call10.opus do not.
                    exists = _databaseQueueManager.Query<int>("SELECT Count(Id) FROM Call_Record_Upload_Retries WHERE instr(FileName, @justFileName || '.') = 1", new { justFileName }).First() > 0;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Unable to retrieve Queue filename={justFileName.ToFileName()}");
            }

            return exists;
        }
    }
}
