/*
 * Sends firmware upgrade events both to a remote syslog endpoint through the REST call service and
 * to the local error manager. Init stores a username that Log appends to every message, so Init
 * should run before Log for the name to appear. Log builds one text line from the event, hands it
 * with the level to SplunkLog, which maps the level to a numeric severity and posts it with
 * retries, and then routes the same text to the error manager method that matches the level.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.ErrorHandling;
using JetBrains.Annotations;

namespace DrameNix.Common.DialPadState.CloudHub
{
  /// <summary>
  /// A firmware upgrade event with its level, text and optional exception.
  /// </summary>
  public class FirmwareLogMessage
  {
    public FirmwareLogMessage(ErrorLevel errorLevel, string message, Exception exception)
    {
      ErrorLevel = errorLevel;
      Message = message;
      Exception = exception;
    }

    public ErrorLevel ErrorLevel { get; set; }
    public string Message { get; set; }
    public Exception Exception { get; set; }
    public const string Target = "Firmware Upgrade";
  }

  [UsedImplicitly]
  public class CloudHubFirmwareLoggingService : ICloudHubFirmwareLoggingService
  {
    /// <summary>
    /// Sent as the auth field of every syslog request.
    /// </summary>
    private const string SyslogToken = "<SYSLOG_TOKEN>";
    private readonly IErrorManager _errorManager;
    private readonly IRestCallService _restCallService;
    /// <summary>
    /// Set by Init and read on each Log call; it stays null until Init runs.
    /// </summary>
    private string _username;

    public CloudHubFirmwareLoggingService(IErrorManager errorManager, IRestCallService restCallService)
    {
      _errorManager = errorManager;
      _restCallService = restCallService;
    }

    public void Init(string username)
    {
      _username = username;
    }

    public async Task Log(FirmwareLogMessage firmwareLogMessage)
    {
      // Passed as the third argument of every Register call, for all three levels.
      var logged = true;

      // The username is whatever Init last set, so it is empty text if Init was not called.
      var message = "process=Firmware Upgrade message=" + firmwareLogMessage.Message + " username=" + _username;

      //send log to splunk
      SplunkLog(firmwareLogMessage.ErrorLevel, message);

      // Any other level is sent remotely but not shown locally.
      switch (firmwareLogMessage.ErrorLevel)
      {
        case ErrorLevel.Error:
          _errorManager.RegisterError(message, firmwareLogMessage.Exception, logged);
          break;
        case ErrorLevel.Info:
          _errorManager.RegisterInfo(message, firmwareLogMessage.Exception, logged);
          break;
        case ErrorLevel.Warning:
          _errorManager.RegisterWarning(message, firmwareLogMessage.Exception, logged);
          break;
      }
    }

    private void SplunkLog(ErrorLevel errorLevel, string message)
    {
      // Levels follow syslog severities: 3 error, 4 warning, 6 informational as the default.
      var kpiLogLevel = 6;
      switch (errorLevel)
      {
        case ErrorLevel.Error:
          kpiLogLevel = 3;
          break;
        case ErrorLevel.Warning:
          kpiLogLevel = 4;
          break;
      }

      // Form fields of the post: a fixed command name, the token, the numeric severity as text and
      // the prefixed message.
      var request = new Dictionary<string, string>
      {
        {"cmd", "sendSyslog"},
        {"auth", SyslogToken},
        {"level", kpiLogLevel.ToString()},
        {"message", message}
      };

      // The retry callback gets the attempt number and the last response, which may be null. For
      // example, attempt 2 waits 1000 + 2 * 500 = 2000 ms, or 1000 + 2 * 5000 = 11000 ms after a
      // too-many-requests reply.
      _restCallService.PostAsync<bool>(request,
                                       null,
                                       true,
                                       null,
                                       true, true, 5,
                                       (_, attempt, response) =>
                                       {
                                         // Delay grows linearly with attempt: 1000 + n * 500 ms,
                                         // or 1000 + n * 5000 ms when the server reports too many
                                         // requests.
                                         var retryDelay = response != null && response.IsTooManyRequests()
                                                            ? 5000
                                                            : 500;
                                         return TimeSpan.FromMilliseconds(1000 + attempt * retryDelay);
                                       },
                                       null,
                                       MessageHeaderType.Syslog);
    }
  }
}
