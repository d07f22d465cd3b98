/*
 * Runs the cloud hub part of logging off. It waits for the cloud hub service's own log-off work to
 * finish and then stops HID device events through the gateway. The outcome is reported as a
 * StepResult rather than thrown, so a failure in either call becomes a Failed result for the
 * caller.
 */
using System;
using System.Threading.Tasks;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.Components.Gateway;
using C9Logging.Contracts;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using DrameNix.Common;


namespace QuabeVia.Components.Authentication.LoginServices.LogoffSteps
{
	public class CloudHubLogoffStep : ILogoffStep
	{
		private readonly ICloudHubService _cloudHubService;
		private readonly IGatewayService _gatewayService;
		private readonly ILogService _logService;

		public CloudHubLogoffStep(
			ICloudHubService cloudHubService, 
			IGatewayService gatewayService,
			ILogService logService)
		{
			_cloudHubService = cloudHubService;
			_gatewayService = gatewayService;
			_logService = logService;
		}

		public async Task<StepResult> StartAsync(bool isShutDown)
		{
			var result = new StepResult();

			try
			{
				_logService.Info("CloudHubService OnLogOff Task Started");
				// OnLogOff hands back an object that exposes a Task, and that Task is awaited. HID
				// device events are therefore stopped only after the cloud hub log-off has
				// completed.
				await _cloudHubService.OnLogOff().Task;

                _gatewayService.StartStopHidDeviceEvent(false);

				// The success path sets only the code and log level and leaves the log message
				// text unset.
				result.ResultCode = LoginStepResultCode.Success;
				result.LogMessage.TraderLogLevel = TraderLogLevel.Information;

				return result;
			}
			catch (Exception e)
			{
				// An exception from either call lands here. The log message takes the message of
				// the exception returned by Recurse, while the original exception is kept whole on
				// the log entry.
				result.ResultCode = LoginStepResultCode.Failed;
				result.FailedReason = "Logoff exception occurred in CloudHubLogoffStep";
				var recursedException = e.Recurse();
				result.LogMessage.Message = recursedException.Message;
				result.LogMessage.Exception = e;

				result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
			}

			return result;
		}
	}
}
