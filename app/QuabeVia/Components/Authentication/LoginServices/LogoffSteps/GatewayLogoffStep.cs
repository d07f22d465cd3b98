/*
 * Logs the controller off with two synchronous calls, the SFU service first and then the gateway
 * service, and wraps the outcome in a StepResult. Unlike the other steps it does not implement
 * ILogoffStep, and it exposes a synchronous Logoff method instead of StartAsync.
 */
using DrameNix.Common;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using QuabeVia.Components.CloudSFU;

namespace QuabeVia.Components.Authentication.LoginServices.LogoffSteps
{
	public class GatewayLogoffStep
	{
		private readonly IGatewayService _gatewayService;
		private readonly ISfuService _sfuService;

		public GatewayLogoffStep(
			IGatewayService gatewayService,
			ISfuService sfuService)
		{
			_gatewayService = gatewayService;
			_sfuService = sfuService;
		}

		public StepResult Logoff()
		{
			var result = new StepResult();

			try
			{
                // If the SFU log-off throws, the gateway log-off is never reached and the catch
                // returns Failed.
                _sfuService.Logoff();
                _gatewayService.Logoff();

				result.ResultCode = LoginStepResultCode.Success;
				result.LogMessage.Message = "description=controller logged off successfully.";
				result.LogMessage.TraderLogLevel = TraderLogLevel.Information;
			}
			catch (System.Exception e)
			{
				// The failure keeps the message of the exception returned by Recurse together with
				// the original exception, and logs them at Error level.
				result.ResultCode = LoginStepResultCode.Failed;
				result.FailedReason = "Logoff exception occurred";
				var recursedException = e.Recurse();
				result.LogMessage.Message = recursedException.Message;
				result.LogMessage.Exception = e;

				result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
			}

			return result;
		}
	}
}
