/*
 * NLog target that sends each log event as a syslog command through IRestCallService. Write builds
 * a message from the user name, firm id, rendered layout, assembly version and an auto-update
 * flag. It adds media-service and VDI fields when they are set, maps the NLog level to a number,
 * and posts the result with up to five retries.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;

using NLog;
using NLog.Targets;

using Newtonsoft.Json;

using DrameNix.Common.Config;
using DrameNix.Common.Models;
using DrameNix.Common.Components.RestCall;

namespace DrameNix.Common.Components.Core
{
    [Target("Syslog")]
    public sealed class SyslogTarget : TargetWithLayout
    {
        public const string SyslogTargetName = "c9syslog";

        private const string SyslogToken = "<SYSLOG_AUTH_TOKEN>";


        private readonly IAssemblyService _assemblyService;
        private readonly IRestCallService _restCallService;
        private readonly IAppSettings _appSettings;

        public SyslogTarget(IApplicationParameters applicationParameters, IAssemblyService assemblyService, IRestCallService restCallService, IAppSettings appSettings)
        {
            _assemblyService = assemblyService;
            _restCallService = restCallService;
            _appSettings = appSettings;

            // Read once from the application parameters when the target is constructed. It cannot
            // change afterwards.
            LoggingDisabled = applicationParameters.DisableSyslog;
            Name = SyslogTargetName;
        }

        public string UserName { get; set; }

        public int FirmId { get; set; }

        public bool LoggingDisabled { get; }

        public string MediaServiceVersion { get; set; }

        public string VdiMode { get; set; }

        protected override void Write(LogEventInfo logEvent)
        {
            try
            {
                // msi is 0 when auto-update is on and 1 when it is off.
                var autoUpdate = _appSettings.AutoUpdate ? 0 : 1;

                var level = MapLogLevel(logEvent.Level).ToString();
                // For example, user "u" with firm 7 gives "uname=u firmid=7 <layout> v="<version>"
                // msi=0".
                var message = $"uname={UserName} firmid={FirmId} {Layout.Render(logEvent)} v=\"{_assemblyService.GetAssemblyVersion()}\" msi={autoUpdate}";
                // The msv and vdi fields are appended only when their values are not null or
                // whitespace.
                if (!string.IsNullOrWhiteSpace(MediaServiceVersion))
                {
                    message += $" msv={MediaServiceVersion}";
                }

                if (!string.IsNullOrWhiteSpace(VdiMode))
                {
                    message += $" vdi={VdiMode}";
                }

                Output(level, message);
            }
            catch
            {
                //swallow all exceptions as a logging message shouldn't crash the app
            }
        }

        /// <summary>
        /// Maps Fatal to 2, Error to 3, Warn to 4, Info to 5, Trace to 6 and Debug to 7. Any other
        /// level, such as Off, falls back to 4.
        /// </summary>
        private static int MapLogLevel(LogLevel level)
        {
            if (level == LogLevel.Fatal)
            {
                return 2;
            }

            if (level == LogLevel.Error)
            {
                return 3;
            }

            if (level == LogLevel.Warn)
            {
                return 4;
            }

            if (level == LogLevel.Info)
            {
                return 5;
            }

            if (level == LogLevel.Trace)
            {
                return 6;
            }

            if (level == LogLevel.Debug)
            {
                return 7;
            }

            return 4;
        }

        private void Output(string level, string message)
        {
            var syslog = new Dictionary<string, string>
            {
                {"cmd", "sendSyslog"},
                {"auth", SyslogToken},
                {"level", level},
                {"message", message}
            };

            // Write does not await or keep the returned value, so it returns without waiting for
            // delivery. Non-success replies are retried as well.
            _restCallService.PostAsync<bool>(syslog,
                null,
                retry: true,
                retryNonSuccessReturn: true,
                retries: 5,
                waitFunc: (_, attempt, response) =>
                {
                    //On too many attempts, each attempt should be 
                    //spaced out by an increasingly big gap
                    var tooManyAttemptsModifier = response != null && response.IsTooManyRequests() ? 5000 : 500;

                    // The delay is 1000 ms plus attempt × 500 ms, or attempt × 5000 ms after a
                    // too-many-requests reply. Attempt 2 therefore waits 2000 ms normally and
                    // 11000 ms when throttled.
                    return TimeSpan.FromMilliseconds(1000 +
                        attempt * tooManyAttemptsModifier);
                },
                messageHeaderType: MessageHeaderType.Syslog
                );
        }
    }
}
