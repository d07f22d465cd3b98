using System;
using DrameNix.Common;

namespace QuabeVia.Components.Authentication.LoginServices.LoginSteps
{
    /// <summary>
    /// Base result for a login step. The constructor always creates a LogMessage, so callers can
    /// set its fields without a null check.
    /// </summary>
    public class StepResult
    {
        public StepResult()
        {
            LogMessage = new LogMessage();
        }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>The result.</value>
        public LoginStepResultCode ResultCode { get; set; }

        /// <summary>
        /// Gets or sets the failed reason.
        /// </summary>
        /// <value>The failed reason.</value>
        public string FailedReason { get; set; }

        /// <summary>
        /// Gets or sets the log message.
        /// </summary>
        /// <value>The log msg.</value>
        public LogMessage LogMessage { get; set; }

        /// <summary>
        /// Gets or sets whether its a network outage.
        /// </summary>
        /// <value>
        /// The is network outage.
        /// </value>
        public bool FailureOfNetworkOutage { get; set; }

        /// <summary>
        /// Gets or sets whether loading the local cache failed.
        /// This can happen if trader failed to deserialize the user pref data.
        /// </summary>
        /// <value>
        /// The load local cachedata.
        /// </value>
        public bool LoadLocalCacheDataFailed { get; set; }

        /// <summary>
        /// Gets or sets the status code.
        /// </summary>
        /// <value>
        /// The status of the code.
        /// </value>
        public int StatusCode { get; set; }
    }

    public class LoginStepResult : StepResult
    {
        /// <summary>
        /// Gets or sets whether to retry loading from the local cache.
        /// </summary>
        /// <value>The retry with cache.</value>
        public bool RetryWithCache { get; set; }

        /// <summary>
        /// Gets or sets whether need to retry entire login state machine.
        /// </summary>
        /// <value>The retry.</value>
        public bool Retry { get; set; }

        /// <summary>
        /// LogMessage is assigned by reference, so both results share one LogMessage object
        /// afterwards. Data on the generic subclass is not copied.
        /// </summary>
        public void CopyFrom(LoginStepResult other)
        {
            this.LogMessage = other.LogMessage;
            this.ResultCode = other.ResultCode;
            this.FailedReason = other.FailedReason;
            this.FailureOfNetworkOutage = other.FailureOfNetworkOutage;
            this.LoadLocalCacheDataFailed = other.LoadLocalCacheDataFailed;
            this.StatusCode = other.StatusCode;
            this.Retry = other.Retry;
            this.RetryWithCache = other.RetryWithCache;
        }
    }

    public class LoginStepResult<T> : LoginStepResult
    {
        public T Data { get; set; }
    }

    public static partial class LoginStepResultExtension
    {
        /// <summary>
        /// A null result is replaced with a new one, so callers must use the returned instance.
        /// </summary>
        public static LoginStepResult<T> Cancelled<T>(this LoginStepResult<T> result, string message)
        {
            if (result == null) result = new LoginStepResult<T>();
            result.ResultCode = LoginStepResultCode.Cancelled;
            result.LogMessage.Message = message;
            result.LogMessage.TraderLogLevel = TraderLogLevel.Debug;
            return result;
        }

        /// <summary>
        /// The enum check runs at run time because the generic constraints only limit T to struct
        /// and IConvertible.
        /// </summary>
        public static string ConvertToString<T>(this T resultCode) where T : struct, IConvertible
        {
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }
            return Enum.GetName(resultCode.GetType(), resultCode);
        }

        /// <summary>
        /// Unlike the generic overload, this one leaves any retry flags unset.
        /// </summary>
        public static StepResult TimedOut(this StepResult result, string message, string stage)
        {
            if (result == null) result = new StepResult();
            result.ResultCode = LoginStepResultCode.TimeOut;
            result.FailedReason = $"{stage} Timed out";
            result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
            result.LogMessage.Message = message;
            return result;
        }

        /// <summary>
        /// Nested aggregates are unwrapped all the way down through the first inner exception. For
        /// an HTTP request exception, its inner exception is returned when there is one.
        /// </summary>
        public static Exception Recurse(this Exception exception)
        {
            AggregateException ae = exception as AggregateException;
            if (ae != null) return Recurse(ae.InnerException);

            var request = exception as System.Net.Http.HttpRequestException;
            if (request != null) return request.InnerException ?? request;

            return exception;
        }
    }
}
