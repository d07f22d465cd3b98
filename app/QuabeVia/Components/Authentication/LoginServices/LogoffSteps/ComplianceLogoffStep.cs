/*
 * Carries out the compliance part of logging off. It snapshots the current recording folder for
 * the recording indicator and waits for the compliance view. It then shuts voice recording down
 * when the application is closing, and logs off the call record, upload retry, activity record,
 * recording status and indicator services in a fixed order. Nothing here is caught. An exception
 * from any call therefore leaves StartAsync and reaches the caller instead of becoming a Failed
 * result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.RecordingIndicator;
using QuabeVia.Components.ApiAnalytics;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.VoiceRecording;

namespace QuabeVia.Components.Authentication.LoginServices.LogoffSteps
{
    public class ComplianceLogoffStep : ILogoffStep
    {
        private readonly ILogService _logService;
        private readonly ILogonLogoffServiceApi _logonLogoffServiceApi;
        private readonly IRecordingIndicatorService _recordingIndicatorService;
        private readonly IVoiceRecordingService _voiceRecordingService;
        private readonly ICallRecordManager _callRecordManager;
        private readonly ICallRecordUploadRetryService _callRecordUploadRetryService;
        private readonly IRecordingStatusService _recordingStatusService;
        private readonly IActivityRecordStringService _webActivityRecordStringService;

        public ComplianceLogoffStep(
            ILogService logService,
            ILogonLogoffServiceApi logonLogoffServiceApi,
            IRecordingIndicatorService recordingIndicatorService,
            IVoiceRecordingService voiceRecordingService,
            ICallRecordManager callRecordManager,
            ICallRecordUploadRetryService callRecordUploadRetryService,
            IRecordingStatusService recordingStatusService,
            IActivityRecordStringService webActivityRecordStringService
            )
        {
            _logService = logService;
            _logonLogoffServiceApi = logonLogoffServiceApi;
            _recordingIndicatorService = recordingIndicatorService;
            _voiceRecordingService = voiceRecordingService;
            _callRecordManager = callRecordManager;
            _callRecordUploadRetryService = callRecordUploadRetryService;
            _recordingStatusService = recordingStatusService;
            _webActivityRecordStringService = webActivityRecordStringService;
        }

        public async Task<StepResult> StartAsync(bool isShutdown)
        {
            var result = new StepResult();
            // ToList reads the folder listing once, so the indicator gets a list taken before any
            // log-off work below has run.
            var recordingsFolderFiles = _voiceRecordingService.GetCurrentRecordingFolderContents().ToList();

            _recordingIndicatorService.SetCallRecordList(recordingsFolderFiles);
            // Every later step waits until this call's task completes, so no compliance service is
            // logged off before the compliance view is ready.
            await _logonLogoffServiceApi.WaitForComplianceView();

            if (isShutdown)
            {
                // Voice recording is told to shut down only when the whole application is closing.
                // A plain log-off skips this call.
                _voiceRecordingService.OnShutdown();
            }

            // The upload retry service logs off first. The two awaited calls then run one after
            // the other rather than concurrently.
            _callRecordUploadRetryService.OnLogOff();
            await _callRecordManager.OnLogOff();
            await _webActivityRecordStringService.OnLogOff();

            _recordingStatusService.OnLogOff();

            // The recording indicator, which received the folder snapshot at the start, is the
            // last service logged off.
            _recordingIndicatorService.LogOff();

            // Success is reached only when none of the calls above threw.
            result.ResultCode = LoginStepResultCode.Success;
            result.LogMessage.Message = "description=compliance check during logoff successful.";
            result.LogMessage.TraderLogLevel = TraderLogLevel.Information;

            return result;
        }
    }
}
