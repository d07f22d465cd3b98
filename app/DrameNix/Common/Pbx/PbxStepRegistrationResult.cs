/*
 * Result of one PBX registration step, plus extension methods that mark it as timed out, canceled,
 * failed or requested. Each extension writes the result code, failure text, log level, log message
 * and retry flag into the same instance and returns it, so calls can be chained. Info,
 * PbxStepResultLevel and LastTriedDomain are left unchanged.
 */
using DrameNix.Common;

namespace DrameNix.Common.Pbx
{
    public class PbxStepRegistrationResult
    {
        /// <summary>
        /// LogMessage is created here and has a private setter, so the extensions can only fill in
        /// its fields, never replace it.
        /// </summary>
        public PbxStepRegistrationResult()
        {
            LogMessage = new LogMessage();
            Result = PbxStepRegistrationResultCode.None;
            LastTriedDomain = string.Empty;
        }

        public PbxStepRegistrationResultCode Result { get; set; }

        public string FailedReason { get; set; }

        /// <summary>
        /// This is used to export event for registration progress bar. Colors, progress.
        /// This is not used for registration logging.
        /// </summary>
        public string Info { get; set; }

        public PbxStepResultLevel PbxStepResultLevel { get; set; }

        public bool Retry { get; set; }

        /// <summary>
        /// This is used for registration logging.
        /// </summary>
        public LogMessage LogMessage { get; private set; }

        public string LastTriedDomain { get; set; }
    }

    public static class PbxStepRegistrationResultExension
    {
        public static PbxStepRegistrationResult TimedOut(this PbxStepRegistrationResult result, string stage, string message)
        {
            // The stage goes into the failure reason, so stage "Register" gives "Register Timed
            // out", while the message goes only into the error log; retry is always allowed.
            result.Result = PbxStepRegistrationResultCode.TimeOut;
            result.FailedReason = stage + " Timed out";
            result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
            result.LogMessage.Message = message;
            result.Retry = true;

            return result;
        }

        public static PbxStepRegistrationResult UserCanceled(this PbxStepRegistrationResult result, string stage)
        {
            result.Result = PbxStepRegistrationResultCode.UserCanceled;
            result.FailedReason = stage + " User Canceled";
            result.LogMessage.TraderLogLevel = TraderLogLevel.Info;
            result.LogMessage.Message = "User Canceled";
            result.Retry = true;

            return result;
        }

        public static PbxStepRegistrationResult Failed(this PbxStepRegistrationResult result,
            PbxStepRegistrationResultCode statusCode, bool retry, string stage, string message)
        {
            result.Result = statusCode;
            result.FailedReason = message;
            result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
            // The reverse of TimedOut: FailedReason holds the bare message, and the log gets the
            // stage prefix, as in "Register Failed, busy".
            result.LogMessage.Message = stage + " Failed, " + message;
            result.Retry = retry;

            return result;
        }

        public static PbxStepRegistrationResult Requested(this PbxStepRegistrationResult result,
            bool retry, string message)
        {
            result.Result = PbxStepRegistrationResultCode.Requested;
            // Clears any failure text left by an earlier call on the same instance.
            result.FailedReason = string.Empty;
            result.LogMessage.TraderLogLevel = TraderLogLevel.Info;
            result.LogMessage.Message = message;
            result.Retry = retry;

            return result;
        }
    }
}
