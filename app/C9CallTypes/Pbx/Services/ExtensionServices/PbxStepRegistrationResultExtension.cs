using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using DrameNix.Common;

namespace C9CallTypes.Pbx.Services.ExtensionServices
{
    /// <summary>
    /// Each method overwrites Result, FailedReason, log level, log message and Retry together and
    /// returns the same instance, so calls can be chained after creation.
    /// </summary>
    public static class PbxStepRegistrationResultExtension
    {
        /// <summary>
        /// Extension method to populate the result with all information
        /// necessary for a <see cref="PbxStepRegistrationResultCode.Timeout"/> 
        /// result
        /// </summary>
        /// <param name="result">Result instance</param>
        /// <param name="stage">Registration stage identifying the step for logging and diagnostics</param>
        /// <param name="message">Message associated with timeout</param>
        /// <returns>An updated result instance</returns>
        public static PbxStepRegistrationResult TimedOut(
            this PbxStepRegistrationResult result, 
            string stage, 
            string message)
        {
            result.Result = PbxStepRegistrationResultCode.Timeout;
            // Here the stage goes into FailedReason while the caller's message goes to the log;
            // Failed does the reverse.
            result.FailedReason = $"{stage} Timed out";
            result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
            result.LogMessage.Message = message;
            // A timeout is always treated as retryable.
            result.Retry = true;
            return result;
        }

        /// <summary>
        /// Extension method to populate the result with all information
        /// necessary for a <see cref="PbxStepRegistrationResultCode.UserCanceled"/> 
        /// result
        /// </summary>
        /// <param name="result">Result instance</param>
        /// <param name="stage">Registration stage identifying the step for logging and diagnostics</param>
        /// <returns>An updated result instance</returns>
        public static PbxStepRegistrationResult UserCanceled(
            this PbxStepRegistrationResult result, 
            string stage)
        {
            result.Result = PbxStepRegistrationResultCode.UserCanceled;
            result.FailedReason = $"{stage} User Canceled";
            // Logged at Info, not Error, because cancelling is a user choice rather than a fault.
            result.LogMessage.TraderLogLevel = TraderLogLevel.Info;
            result.LogMessage.Message = "User Canceled";
            // Cancelling always leaves registration open to a later retry.
            result.Retry = true;
            return result;
        }

        /// <summary>
        /// Extension method to populate the result with all information
        /// necessary for a <see cref="PbxStepRegistrationResultCode.Failed"/> 
        /// result
        /// </summary>
        /// <param name="result">Result instance</param>
        /// <param name="statusCode">Status code to associate with a failure</param>
        /// <param name="retry">Set as true to indicate that registration can be retried, i.e. a transient failure.</param>
        /// <param name="stage">Registration stage identifying the step for logging and diagnostics</param>
        /// <param name="message">Message associated with failure</param>
        /// <returns>An updated result instance</returns>
        public static PbxStepRegistrationResult Failed(
            this PbxStepRegistrationResult result,
            PbxStepRegistrationResultCode statusCode,
            bool retry,
            string stage,
            string message)
        {
            result.Result = statusCode;
            // FailedReason keeps the bare message; the log line prefixes the stage, e.g. "Connect
            // Failed, refused".
            result.FailedReason = message;
            result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
            result.LogMessage.Message = $"{stage} Failed, {message}";
            // The caller decides whether this failure is transient.
            result.Retry = retry;
            return result;
        }

        /// <summary>
        /// Extension method to populate the result with all information
        /// necessary for a <see cref="PbxStepRegistrationResultCode.Requested"/> 
        /// result, i.e. the step has been requested but not yet responded to.
        /// </summary>
        /// <param name="result">Result instance</param>
        /// <param name="retry">Set as true to indicate that registration can be retried, i.e. a transient failure.</param>
        /// <param name="message">Message associated with success</param>
        /// <returns>An updated result instance</returns>
        public static PbxStepRegistrationResult Requested(
            this PbxStepRegistrationResult result,
            bool retry,
            string message)
        {
            result.Result = PbxStepRegistrationResultCode.Requested;
            // Cleared so a reason from an earlier failure on the same instance does not linger.
            result.FailedReason = string.Empty;
            result.LogMessage.TraderLogLevel = TraderLogLevel.Info;
            result.LogMessage.Message = message;
            result.Retry = retry;
            return result;
        }
    }
}
