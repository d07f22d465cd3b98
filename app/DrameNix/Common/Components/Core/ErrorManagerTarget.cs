/*
 * NLog target named "ErrorManager" that sends every written event to an IErrorManager with logged
 * set to true. Error and Fatal register errors, Warn registers warnings, and Info, Debug and Trace
 * register info entries. Exceptions thrown during forwarding are swallowed.
 */
using DrameNix.Common.ErrorHandling;
using NLog;
using NLog.Targets;

namespace DrameNix.Common.Components.Core
{
    using System;

	[Target("ErrorManager")]
	public sealed class ErrorManagerTarget : TargetWithLayout
	{
        public const string ErrorManagerTargetName = "ErrorManager";

        private readonly IErrorManager _errorManager;

        public ErrorManagerTarget(IErrorManager errorManager)
        {
            _errorManager = errorManager;
            // Sets the target name to the shared constant, so configuration can refer to it by
            // that name.
            Name = ErrorManagerTargetName;
        }

        public void Register()
        {
            // Only sets the manager's IsTargetRegistered flag. It does not add the target to any
            // NLog configuration.
            _errorManager.IsTargetRegistered = true;
        }

        protected override void Write(LogEventInfo logEvent)
		{
            try
            {
                if ((logEvent.Level == LogLevel.Error) || (logEvent.Level == LogLevel.Fatal))
                {
                    // Passes true for logged, unlike the ErrorManagerExtension methods, which pass
                    // false.
                    _errorManager.RegisterError(logEvent.FormattedMessage, logEvent.Exception, true);
                }

                if (logEvent.Level == LogLevel.Warn)
                {
                    _errorManager.RegisterWarning(logEvent.FormattedMessage, logEvent.Exception, true);
                }

                if ((logEvent.Level == LogLevel.Info) || (logEvent.Level == LogLevel.Debug) || (logEvent.Level == LogLevel.Trace))
                {
                    _errorManager.RegisterInfo(logEvent.FormattedMessage, logEvent.Exception, true);
                }
            }
            catch
            {
                //swallow all exceptions as a logging message shouldn't crash the app
            }
        }
	}
}
