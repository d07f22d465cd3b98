/*
 * Wraps NLog behind the ILogService contract. The constructor registers a custom layout renderer
 * and builds a process-wide configuration of file targets; OnLogin then adds per-user targets and
 * rules, and OnLogout removes them again. Each logging call builds a LogEventInfo. LogEventLog
 * stamps it with caller info, time and the stored global properties, and Nlog then hands it to
 * each NLog logger the requested Loggers values map to and records one copy in the log history
 * service. The logger fields are static and stay null until their configuration step has run, so
 * events and level changes aimed at an unconfigured logger are skipped rather than failing. Level
 * queries and changes find rules by the logger's name, which relies on each rule being named like
 * the logger it serves.
 */
using C9Logging.Contracts;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Contracts;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using NLog.Filters;
using NLog.Targets.Wrappers;
using NLog.LayoutRenderers;

namespace DrameNix.Common.Components.Logging;

/// <summary>
/// NLog's LogManager is static, so only one configuration exists per process. Constructing a second
/// instance replaces that configuration and the static logger fields, and Instance then points to
/// the newer service.
/// </summary>
public sealed class LogService : ILogService
{
    /// <summary>
    /// Read only when the per-user targets are built in OnLogin, to size their archive count.
    /// </summary>
    private readonly IAppSettingsService _appSettingsService;
    /// <summary>
    /// Receives one entry per Nlog call, independent of which NLog loggers actually wrote the
    /// event.
    /// </summary>
    private readonly ILogHistoryService _logHistoryService;
    /// <summary>
    /// These logger fields are static and shared by every instance. GetLogger maps each Loggers
    /// value onto one of them, and while a field is null its Loggers value writes nothing to NLog.
    /// </summary>
    private static NLog.Logger? _defaultLogger;
    private static NLog.Logger? _c9ZeusLogger;
    private static NLog.Logger? _quabeViaLogger;
    private static NLog.Logger? _c9SysLogLogger;
    private static NLog.Logger? _gatewayEventLogger;
    private static NLog.Logger? _activityRecordLogger;
    /// <summary>
    /// Assigned only by ConfigureGatewayLogging; GetLogger returns it for Loggers.Gateway.
    /// </summary>
    private static NLog.Logger? _gatewayLoggingLogger;
    private static NLog.Logger? _cloudHubLogger;

    public ILogHistoryService LogHistory => _logHistoryService;

    /// <summary>
    /// Assigned in the constructor, so it refers to the most recently constructed service and is
    /// null until one has been built.
    /// </summary>
    public static ILogService Instance { get; private set; }

    /// <summary>
    /// ConfigureC9SysLogTarget reads this when OnLogin runs, so a new value changes the trader
    /// log's size-based archiving only from the next login. The default of 10_000 bytes makes that
    /// file roll over at about 10 kB.
    /// </summary>
    public long LogBatchSizeInBytes { get; set; } = 10_000;
    /// <summary>
    /// Global properties merged into every event that LogEventLog processes; an entry persists
    /// until it is cleared.
    /// </summary>
    private readonly Dictionary<string, string> _logEventProperties = new();

    public LogService(IDispatcherProvider dispatcherProvider,
                      IAppSettingsService appSettingsService,
                      NLog.LogLevel logLevelMinPreference)
    {
        _appSettingsService = appSettingsService;
        _logHistoryService = new LogHistoryService(dispatcherProvider);
        // This affects only the history service; the NLog rules configured below still pass Trace
        // and Debug according to logLevelMinPreference.
        _logHistoryService.DisableLogLevel(C9Logging.Contracts.LogLevel.Trace);
        _logHistoryService.DisableLogLevel(C9Logging.Contracts.LogLevel.Debug);
        Instance = this;
        // ExcludeProperties is static on the renderer type, so these keys apply to every use of
        // that renderer in the process, not just to this instance.
        C9ZeusLayoutRenderer.ExcludeProperties.AddRange(
        [
            "logtimeutc",
            "uname",
            "firmid",
            "v",
            "msi",
            "msv",
            "vdi",
            "category"
        ]);
        // The renderer must be registered before the targets below are built, because their
        // layouts reference ${c9zeus}. NLog matches layout renderer names without regard to case,
        // so "c9Zeus" here and "c9zeus" in the layouts name the same renderer.
        LogManager.Setup().SetupExtensions(ext =>
        {
            ext.RegisterLayoutRenderer<C9ZeusLayoutRenderer>("c9Zeus");
        });
        // Both targets are created before any rule refers to them; the same C9Zeus target instance
        // is shared by two rules below.
        Target c9ZeusTarget = ConfigureC9ZeusTarget();
        Target quabeViaTarget = ConfigureQuabeViaTarget();

        // C9ZeusLogger and DefaultLogger both write to the C9Zeus file from logLevelMinPreference
        // through Fatal, while QuabeViaLogger is fixed at Debug through Fatal. The default rule's
        // pattern "*" matches any logger name, so it also applies to events sent through the named
        // loggers unless an earlier rule stops processing. Each rule name equals the logger name
        // fetched below.
        LogManager.Configuration = new LoggingConfigurationBuilder()
            .AddLogger("C9ZeusLogger", "C9ZeusLogger", logLevelMinPreference, NLog.LogLevel.Fatal, c9ZeusTarget)
            .AddLogger("QuabeViaLogger", "QuabeViaLogger", NLog.LogLevel.Debug, NLog.LogLevel.Fatal, quabeViaTarget)
            .AddLogger("DefaultLogger", "*", logLevelMinPreference, NLog.LogLevel.Fatal, c9ZeusTarget)
            .Build();

        // Fetched only after the configuration is assigned; the names must match the rules above,
        // and "DefaultLogger" is served by the "*" rule.
        _c9ZeusLogger = LogManager.GetLogger("C9ZeusLogger");
        _quabeViaLogger = LogManager.GetLogger("QuabeViaLogger");
        _defaultLogger = LogManager.GetLogger("DefaultLogger");
    }

    /// <summary>
    /// Adds the per-user trader JSON log, activity record, cloud hub and gateway event targets,
    /// each stored under a path containing userName. OnLogout removes the trader target by name, so
    /// "C9syslogTarget" must stay identical in both methods.
    /// </summary>
    public void OnLogin(string userName)
    {
        Target c9sysTarget = ConfigureC9SysLogTarget("C9syslogTarget", userName);
        Target activityRecordTarget = ConfigureActivityRecordTarget("ActivityRecordTarget", userName);
        Target cloudHubTarget = ConfigureCloudHubTarget("CloudHubTarget", userName);
        Target gatewayEventTarget = ConfigureGatewayEventTarget("GatewayEventTarget", userName);
        // Logging is suspended while the configuration is swapped, so no event is written against
        // a half-built configuration. Events logged before ResumeLogging are not written.
        LogManager.SuspendLogging();
        // The C9SysLogger rule covers Info through Fatal and is Final, so no later rule handles an
        // event it matches. Its repeat filter renders events with the target's own JSON layout:
        // identical renderings within 10 seconds are ignored after the first, up to 1000 distinct
        // entries are tracked, and suppressed counts go in "Hits". The cast holds because the
        // target is a file target with a layout.
        LogManager.Configuration = new LoggingConfigurationBuilder(LogManager.Configuration)
            .AddTarget(c9sysTarget)
            .InsertRule(new LoggingRuleBuilder("C9SysLogger")
                .LoggerNamePattern("C9SysLogger")
                .AddTarget(c9sysTarget)
                .Levels(NLog.LogLevel.Info, NLog.LogLevel.Fatal)
                .Final()
                .AddFilter(new LoggingRuleFilterBuilder()
                    .WhenRepeated()
                    .Action(FilterResult.Ignore)
                    .Layout(((TargetWithLayout)c9sysTarget).Layout)
                    .TimeOutSeconds(10)
                    .IncludeFirst(false)
                    .FilterCountPropertyName("Hits")
                    .MaxFilterCacheSize(1000).Build())
                .Build())
            .InsertLogger("ActivityRecordLogger", "ActivityRecordLogger", NLog.LogLevel.Debug, NLog.LogLevel.Debug, activityRecordTarget)
            .InsertLogger("CloudHubLogger", "CloudHubLogger", NLog.LogLevel.Debug, NLog.LogLevel.Error, cloudHubTarget)
            .InsertLogger("GatewayEventLogger", "GatewayEventLogger", NLog.LogLevel.Debug, NLog.LogLevel.Info, gatewayEventTarget)
            .AddTargetToLogger("DefaultLogger", c9sysTarget)
            .Build();

        // ActivityRecordLogger accepts only Debug, CloudHubLogger Debug through Error, and
        // GatewayEventLogger Debug through Info. For example, Info sent to ActivityRecords is
        // dropped by NLog, but Nlog still records it in the history service.
        _c9SysLogLogger = LogManager.GetLogger("C9SysLogger");
        _activityRecordLogger = LogManager.GetLogger("ActivityRecordLogger");
        _cloudHubLogger = LogManager.GetLogger("CloudHubLogger");
        _gatewayEventLogger = LogManager.GetLogger("GatewayEventLogger");
        LogManager.ResumeLogging();
    }

    /// <summary>
    /// Undoes OnLogin under suspended logging: it removes the four rules and detaches the trader
    /// target from the default rule, leaving the C9Zeus and QuabeVia setup from the constructor in
    /// place.
    /// </summary>
    public void OnLogout()
    {
        LogManager.SuspendLogging();
        LogManager.Configuration = new LoggingConfigurationBuilder(LogManager.Configuration)
            .RemoveLogger("C9SysLogger")
            .RemoveLogger("ActivityRecordLogger")
            .RemoveLogger("CloudHubLogger")
            .RemoveLogger("GatewayEventLogger")
            .RemoveTargetFromLogger("DefaultLogger", "C9syslogTarget")
            .Build();

        // With these fields null, GetLogger returns null for the four per-user Loggers values.
        // Later calls aimed at them reach only the history service, and level methods skip them.
        _c9SysLogLogger = null;
        _activityRecordLogger = null;
        _cloudHubLogger = null;
        _gatewayEventLogger = null;

        LogManager.ResumeLogging();
    }

    public void SetLogEventProperty(string key, string value)
    {
        // Overwrites any earlier value for the key; the new value is applied only to events logged
        // from now on.
        _logEventProperties[key] = value;
    }

    public string? GetLogEventProperty(string key)
    {
        // Returns null for an absent key instead of throwing.
        return _logEventProperties.ContainsKey(key) ? _logEventProperties[key] : null;
    }

    public void ClearLogEventProperty(string key)
    {
        // Removing an absent key is a no-op.
        _logEventProperties.Remove(key);
    }

    public void ClearLogEventProperties(params string[] keys)
    {
        // Each key is removed on its own; calling with no keys does nothing.
        foreach (var key in keys)
        {
            ClearLogEventProperty(key);
        }
    }

    public ILogEventBuilder CreateLogEvent()
    {
        return new LogEventBuilder(this);
    }

    /// <summary>
    /// The caller's event object is modified in place: LogEventLog and Nlog set its caller info,
    /// timestamp, merged properties and LoggerName.
    /// </summary>
    public void Log(LogEventInfo logEvent, params C9Logging.Contracts.Loggers[] loggers)
    {
        LogEventLog(logEvent, loggers);
    }

    /// <summary>
    /// ToNLogLevel converts the contract level to NLog's. Like every overload here, passing no
    /// loggers routes the event to Default only.
    /// </summary>
    public void Log(C9Logging.Contracts.LogLevel level, string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = level.ToNLogLevel(), Message = message };
        LogEventLog(logEvent, loggers);
    }

    public void Log(Exception exception, C9Logging.Contracts.LogLevel level, string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = level.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Trace(string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Trace.ToNLogLevel(), Message = message };
        LogEventLog(logEvent, loggers);
    }

    public void Trace(Exception exception, string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Trace.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    /// <summary>
    /// Builds the same event as the overload above; only the parameter order differs.
    /// </summary>
    public void Trace(string message, Exception exception, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Trace.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Trace(Exception exception, params C9Logging.Contracts.Loggers[] loggers)
    {
        // With no separate message, the exception's own Message becomes the event text.
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Trace.ToNLogLevel(), Message = exception.Message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    /// <summary>
    /// The Debug, Info, Warn, Error and Fatal groups repeat Trace's four argument shapes, each with
    /// its own fixed level.
    /// </summary>
    public void Debug(string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Debug.ToNLogLevel(), Message = message };
        LogEventLog(logEvent, loggers);
    }

    public void Debug(Exception exception, string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Debug.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Debug(string message, Exception exception, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Debug.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Debug(Exception exception, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Debug.ToNLogLevel(), Message = exception.Message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Info(string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Info.ToNLogLevel(), Message = message };
        LogEventLog(logEvent, loggers);
    }

    public void Info(Exception exception, string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Info.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Info(string message, Exception exception, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Info.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Info(Exception exception, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Info.ToNLogLevel(), Message = exception.Message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Warn(string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Warn.ToNLogLevel(), Message = message };
        LogEventLog(logEvent, loggers);
    }

    public void Warn(Exception exception, string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Warn.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Warn(string message, Exception exception, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Warn.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Warn(Exception exception, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Warn.ToNLogLevel(), Message = exception.Message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Error(string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Error.ToNLogLevel(), Message = message };
        LogEventLog(logEvent, loggers);
    }

    public void Error(Exception exception, string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Error.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Error(string message, Exception exception, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Error.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Error(Exception exception, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Error.ToNLogLevel(), Message = exception.Message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Fatal(string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Fatal.ToNLogLevel(), Message = message };
        LogEventLog(logEvent, loggers);
    }

    public void Fatal(Exception exception, string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Fatal.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Fatal(string message, Exception exception, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Fatal.ToNLogLevel(), Message = message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Fatal(Exception exception, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Fatal.ToNLogLevel(), Message = exception.Message, Exception = exception };
        LogEventLog(logEvent, loggers);
    }

    public void Kpi(string message, params C9Logging.Contracts.Loggers[] loggers)
    {
        // KPI events are logged at Info with the fixed message "KPI message". The caller's text
        // travels only in the "KPI" property, so a target shows it only if it renders event
        // properties, as the trader JSON layout's "fields" object does.
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Info.ToNLogLevel(), Message = "KPI message", Properties = { { "KPI", message } } };
        LogEventLog(logEvent, loggers);
    }
    
    public void Kpi(string attribute, string oldValue, string newValue, params C9Logging.Contracts.Loggers[] loggers)
    {
        var logEvent = new LogEventInfo { Level = C9Logging.Contracts.LogLevel.Info.ToNLogLevel(), Message = "KPI message" };
        // For example, attribute "width", oldValue "10" and newValue "12" give "customized line
        // attribute value changed, attribute=width old_value=10 new_value=12".
        logEvent.Properties.Add("KPI", "customized line attribute value changed, attribute=" + attribute + " old_value=" + oldValue + " new_value=" + newValue);
        LogEventLog(logEvent, loggers);
    }

    /// <summary>
    /// Looks up each listed logger's rule by the logger's name and gives it the new range, then
    /// assigns the rebuilt configuration once at the end. Loggers that are not configured, such as
    /// C9Syslog before login, are skipped without error.
    /// </summary>
    public void SetLoggingLevels(C9Logging.Contracts.LogLevel minLevel, C9Logging.Contracts.LogLevel maxLevel, params C9Logging.Contracts.Loggers[] loggers)
    {
        if (loggers.Length == 0)
        {
            loggers = new[] { C9Logging.Contracts.Loggers.Default };
        }
        var loggingConfigurationBuilder = new LoggingConfigurationBuilder(LogManager.Configuration);
        foreach (var logger in loggers)
        {
            NLog.Logger? nlogLogger = GetLogger(logger);
            if (nlogLogger != null)
            {
                loggingConfigurationBuilder.SetRuleLoggingLevels(nlogLogger.Name, minLevel, maxLevel);
            }
        }
        LogManager.Configuration = loggingConfigurationBuilder.Build();
    }

    /// <summary>
    /// Same pattern as SetLoggingLevels, but it turns off a single level on each listed logger's
    /// rule.
    /// </summary>
    public void DisableLoggingForLevel(C9Logging.Contracts.LogLevel level, params C9Logging.Contracts.Loggers[] loggers)
    {
        if (loggers.Length == 0)
        {
            loggers = new[] { C9Logging.Contracts.Loggers.Default };
        }
        var loggingConfigurationBuilder = new LoggingConfigurationBuilder(LogManager.Configuration);
        foreach (var logger in loggers)
        {
            NLog.Logger? nlogLogger = GetLogger(logger);
            if (nlogLogger != null)
            {
                loggingConfigurationBuilder.DisableRuleLoggingForLevel(nlogLogger.Name, level);
            }
        }
        LogManager.Configuration = loggingConfigurationBuilder.Build();
    }

    /// <summary>
    /// Turns off the whole range from minLevel to maxLevel on each listed rule; the configuration
    /// is assigned once after all rules are changed.
    /// </summary>
    public void DisableLoggingForLevels(C9Logging.Contracts.LogLevel minLevel, C9Logging.Contracts.LogLevel maxLevel, params C9Logging.Contracts.Loggers[] loggers)
    {
        if (loggers.Length == 0)
        {
            loggers = new[] { C9Logging.Contracts.Loggers.Default };
        }
        var loggingConfigurationBuilder = new LoggingConfigurationBuilder(LogManager.Configuration);
        foreach (var logger in loggers)
        {
            NLog.Logger? nlogLogger = GetLogger(logger);
            if (nlogLogger != null)
            {
                loggingConfigurationBuilder.DisableRuleLoggingForLevels(nlogLogger.Name, minLevel, maxLevel);
            }
        }
        LogManager.Configuration = loggingConfigurationBuilder.Build();
    }

    /// <summary>
    /// Turns on a single level per listed rule; an empty list affects Default only.
    /// </summary>
    public void EnableLoggingForLevel(C9Logging.Contracts.LogLevel level, params C9Logging.Contracts.Loggers[] loggers)
    {
        if (loggers.Length == 0)
        {
            loggers = new[] { C9Logging.Contracts.Loggers.Default };
        }
        var loggingConfigurationBuilder = new LoggingConfigurationBuilder(LogManager.Configuration);
        foreach (var logger in loggers)
        {
            NLog.Logger? nlogLogger = GetLogger(logger);
            if (nlogLogger != null)
            {
                loggingConfigurationBuilder.EnableRuleLoggingForLevel(nlogLogger.Name, level);
            }
        }
        LogManager.Configuration = loggingConfigurationBuilder.Build();
    }

    /// <summary>
    /// Range counterpart of EnableLoggingForLevel.
    /// </summary>
    public void EnableLoggingForLevels(C9Logging.Contracts.LogLevel minLevel, C9Logging.Contracts.LogLevel maxLevel, params C9Logging.Contracts.Loggers[] loggers)
    {
        if (loggers.Length == 0)
        {
            loggers = new[] { C9Logging.Contracts.Loggers.Default };
        }
        var loggingConfigurationBuilder = new LoggingConfigurationBuilder(LogManager.Configuration);
        foreach (var logger in loggers)
        {
            NLog.Logger? nlogLogger = GetLogger(logger);
            if (nlogLogger != null)
            {
                loggingConfigurationBuilder.EnableRuleLoggingForLevels(nlogLogger.Name, minLevel, maxLevel);
            }
        }
        LogManager.Configuration = loggingConfigurationBuilder.Build();
    }

    /// <summary>
    /// Returns true as soon as any listed, configured logger's rule enables the level. It returns
    /// false when none do, including when every listed logger is unconfigured.
    /// </summary>
    public bool IsLoggingEnabledForLevel(C9Logging.Contracts.LogLevel level, params C9Logging.Contracts.Loggers[] loggers)
    {
        if (loggers.Length == 0)
        {
            loggers = new[] { C9Logging.Contracts.Loggers.Default };
        }
        var loggingConfiguration = LogManager.Configuration;
        foreach (var logger in loggers)
        {
            NLog.Logger? nlogLogger = GetLogger(logger);
            if (nlogLogger != null && loggingConfiguration.FindRuleByName(nlogLogger.Name).IsLoggingEnabledForLevel(level.ToNLogLevel()))
                return true;
        }
        return false;
    }

    /// <summary>
    /// These level-named checks pass their loggers straight through, so an empty list again means
    /// Default.
    /// </summary>
    public bool IsTraceEnabled(params C9Logging.Contracts.Loggers[] loggers)
    {
        return IsLoggingEnabledForLevel(C9Logging.Contracts.LogLevel.Trace, loggers);
    }

    public bool IsDebugEnabled(params C9Logging.Contracts.Loggers[] loggers)
    {
        return IsLoggingEnabledForLevel(C9Logging.Contracts.LogLevel.Debug, loggers);
    }

    public bool IsInfoEnabled(params C9Logging.Contracts.Loggers[] loggers)
    {
        return IsLoggingEnabledForLevel(C9Logging.Contracts.LogLevel.Info, loggers);
    }

    public bool IsWarnEnabled(params C9Logging.Contracts.Loggers[] loggers)
    {
        return IsLoggingEnabledForLevel(C9Logging.Contracts.LogLevel.Warn, loggers);
    }

    public bool IsErrorEnabled(params C9Logging.Contracts.Loggers[] loggers)
    {
        return IsLoggingEnabledForLevel(C9Logging.Contracts.LogLevel.Error, loggers);
    }

    public bool IsFatalEnabled(params C9Logging.Contracts.Loggers[] loggers)
    {
        return IsLoggingEnabledForLevel(C9Logging.Contracts.LogLevel.Fatal, loggers);
    }

    /// <summary>
    /// Combines the per-rule minimums of the listed loggers. Rules with no enabled level report Off
    /// and are skipped. Because min starts at Off, the result stays Off when no listed logger has
    /// an enabled level.
    /// </summary>
    public C9Logging.Contracts.LogLevel MinLogLevel(params C9Logging.Contracts.Loggers[] loggers)
    {
        if (loggers.Length == 0)
        {
            loggers = new[] { C9Logging.Contracts.Loggers.Default };
        }
        var min = C9Logging.Contracts.LogLevel.Off;
        foreach (var logger in loggers)
        {
            var nlogger = GetLogger(logger);
            if (nlogger != null)
            {
                // With a single Loggers argument the compiler picks the private overload over this
                // params method, so this call does not recurse.
                var currentLevel = MinLogLevel(logger);
                if (currentLevel != C9Logging.Contracts.LogLevel.Off)
                {
                    if (currentLevel < min)
                        min = currentLevel;
                }
            }
        }
        return min;
    }

    /// <summary>
    /// Unlike MinLogLevel, the max == Off test makes the first non-Off level win outright; after
    /// that, only a greater level replaces it. If every listed rule reports Off, the result is Off.
    /// </summary>
    public C9Logging.Contracts.LogLevel MaxLogLevel(params C9Logging.Contracts.Loggers[] loggers)
    {
        if (loggers.Length == 0)
        {
            loggers = new[] { C9Logging.Contracts.Loggers.Default };
        }
        var max = C9Logging.Contracts.LogLevel.Off;
        foreach (var logger in loggers)
        {
            var nlogger = GetLogger(logger);
            if (nlogger != null)
            {
                var currentLevel = MaxLogLevel(logger);
                if (currentLevel != C9Logging.Contracts.LogLevel.Off)
                {
                    if (max == C9Logging.Contracts.LogLevel.Off || currentLevel > max)
                        max = currentLevel;
                }
            }
        }
        return max;
    }

    public void Dispose()
    {
        // Shutdown acts on the static LogManager, so it flushes and closes every target in the
        // process, including those added by OnLogin.
        LogManager.Shutdown();
    }

    private void LogEventLog(LogEventInfo logEvent, params C9Logging.Contracts.Loggers[] loggers)
    {
        if (logEvent == null)
        {
            throw new ArgumentNullException();
        }
        if (loggers.Length == 0)
        {
            loggers = new[] { C9Logging.Contracts.Loggers.Default };
        }
        // Caller info is filled in only when the event lacks it. Frame 0 is this method, frame 1
        // the public method that called it and frame 2 that method's caller, so direct calls from
        // any public method here resolve to the application code.
        if (logEvent.CallerClassName == null)
        {
            var frame = new StackFrame(2);
            logEvent.SetCallerInfo(frame.GetMethod()?.DeclaringType?.Name, frame.GetMethod()?.Name, frame.GetFileName(), frame.GetFileLineNumber());
        }
        // Overwrites any timestamp the caller set with the current local time.
        logEvent.TimeStamp = DateTime.Now;
        // A stored global property is only added when the event does not already carry a property
        // with the same key, so the event's own value is kept.
        foreach (var logProperties in _logEventProperties)
        {
            if (!logEvent.Properties.ContainsKey(logProperties.Key))
                logEvent.Properties.Add(logProperties.Key, logProperties.Value);
        }
        // The exception is flattened, and each inner exception is logged as a separate pass over
        // the same event object, after which the original exception is put back. For example, an
        // AggregateException holding two inner exceptions produces two NLog writes per logger and
        // two history entries.
        if (logEvent.Exception is AggregateException aggregateException)
        {
            var exception = logEvent.Exception;
            foreach (var innerException in aggregateException.Flatten().InnerExceptions)
            {
                logEvent.Exception = innerException; 
                Nlog(logEvent, loggers);
            }
            logEvent.Exception = exception;
            return;
        }
        Nlog(logEvent, loggers);
    }

    /// <summary>
    /// Repeats the empty-list fallback because it is reached from LogEventLog once per flattened
    /// exception as well as directly.
    /// </summary>
    private void Nlog(LogEventInfo logEvent, params C9Logging.Contracts.Loggers[] loggers)
    {
        if (loggers.Length == 0)
        {
            loggers = new[] { C9Logging.Contracts.Loggers.Default };
        }
        foreach (var logger in loggers)
        {
            NLog.Logger? nlogger = GetLogger(logger);
            if (nlogger != null)
            {
                // The single event instance is relabelled with each logger's name before that
                // logger writes it.
                logEvent.LoggerName = nlogger.Name;
                nlogger.Log(logEvent);
            }
        }
        // The history entry is added once per call, even when no listed logger is configured and
        // NLog wrote nothing.
        logEvent.LoggerName = "LogHistoryLogger";
        _logHistoryService.AddLogEntry(new LogEntry(logEvent));
    }

    private static NLog.Logger? GetLogger(C9Logging.Contracts.Loggers logger)
    {
        // Values without a mapping fall through to null and are treated the same as unconfigured
        // loggers.
        return logger switch
        {
            C9Logging.Contracts.Loggers.Default => _defaultLogger,
            C9Logging.Contracts.Loggers.C9Zeus => _c9ZeusLogger,
            C9Logging.Contracts.Loggers.QuabeVia => _quabeViaLogger,
            C9Logging.Contracts.Loggers.C9Syslog => _c9SysLogLogger,
            C9Logging.Contracts.Loggers.GatewayEvent => _gatewayEventLogger,
            C9Logging.Contracts.Loggers.ActivityRecords => _activityRecordLogger,
            C9Logging.Contracts.Loggers.Gateway => _gatewayLoggingLogger,
            C9Logging.Contracts.Loggers.CloudHub => _cloudHubLogger,
            _ => null,
        };
    }

    /// <summary>
    /// Reads the rule whose name equals the logger's and returns the lowest level it enables by
    /// NLog's ordering, or Off when it enables none.
    /// </summary>
    private C9Logging.Contracts.LogLevel MinLogLevel(C9Logging.Contracts.Loggers logger)
    {
        var loggingConfiguration = LogManager.Configuration;
        var nlogLogger = GetLogger(logger);
        if (nlogLogger != null)
        {
            ReadOnlyCollection<NLog.LogLevel> levels = loggingConfiguration.FindRuleByName(nlogLogger.Name).Levels;
            if (levels.Count > 0)
            {
                NLog.LogLevel logLevel = levels.Min();
                return logLevel.FromNLogLevel();
            }
            return C9Logging.Contracts.LogLevel.Off;
        }
        return C9Logging.Contracts.LogLevel.Off;
    }

    /// <summary>
    /// Mirror of the private MinLogLevel, taking the highest enabled level instead.
    /// </summary>
    private C9Logging.Contracts.LogLevel MaxLogLevel(C9Logging.Contracts.Loggers logger)
    {
        var loggingConfiguration = LogManager.Configuration;
        var nlogLogger = GetLogger(logger);
        if (nlogLogger != null)
        {
            ReadOnlyCollection<NLog.LogLevel> levels = loggingConfiguration.FindRuleByName(nlogLogger.Name).Levels;
            if (levels.Count > 0)
            {
                NLog.LogLevel logLevel = levels.Max();
                return logLevel.FromNLogLevel();
            }
            return C9Logging.Contracts.LogLevel.Off;
        }
        return C9Logging.Contracts.LogLevel.Off;
    }

    /// <summary>
    /// Writes one file per process, with ${processid} in the name, under the local application data
    /// folder. The file rolls daily into zip archives named by date plus sequence, and at most 90
    /// are kept.
    /// </summary>
    private NLog.Targets.Target ConfigureC9ZeusTarget()
    {
        return new TargetBuilder("C9ZeusTarget").FileTarget().Layout("${longdate}|${level:uppercase=true}|${callsite}|${c9zeus}")
            .FileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/log/C9Zeus.${processid}.log")
            .MaxArchiveFiles(90)
            .ArchiveEvery(FileArchivePeriod.Day)
            .ArchiveDateFormat("yyyyMMdd")
            .ArchiveNumbering(ArchiveNumberingMode.DateAndSequence)
            .ArchiveFileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/archive/C9Zeus.{#}.${processid}.zip")
            .EnableArchiveFileCompression(true).Build();
    }

    /// <summary>
    /// Uses the same layout, zip archive naming and 90-archive limit as the C9Zeus target but
    /// writes to QuabeVia.${processid}.log. It sets no daily archive period.
    /// </summary>
    private NLog.Targets.Target ConfigureQuabeViaTarget()
    {
        return new TargetBuilder("QuabeViaTarget").FileTarget().Layout("${longdate}|${level:uppercase=true}|${callsite}|${c9zeus}")
            .FileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/log/QuabeVia.${processid}.log")
            .MaxArchiveFiles(90)
            .ArchiveNumbering(ArchiveNumberingMode.DateAndSequence)
            .ArchiveDateFormat("yyyyMMdd")
            .ArchiveFileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/archive/QuabeVia.{#}.${processid}.zip")
            .EnableArchiveFileCompression(true).Build();
    }
 
    /// <summary>
    /// Writes JSON lines to the user's trader.log. Each event's properties, including global ones,
    /// "KPI" and "Hits", are nested under "fields"; the false argument inserts that object
    /// unencoded. The file rolls daily or above LogBatchSizeInBytes into uncompressed archives
    /// named down to the millisecond, and an existing file is archived when the target first opens.
    /// </summary>
    private Target ConfigureC9SysLogTarget(string arTargetName, string userName)
    {

        return new TargetBuilder(arTargetName).FileTarget()
            .FileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/log/" + userName + "/trader.log")
            .ArchiveEvery(FileArchivePeriod.Day)
            .ArchiveDateFormat("yyyyMMddHHmmssfff")
            .ArchiveNumbering(ArchiveNumberingMode.DateAndSequence)
            .ArchiveAboveSize(LogBatchSizeInBytes)
            .ArchiveFileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/log/" + userName + "/archive/trader-{#}.log")
            .EnableArchiveFileCompression(false)
            .ArchiveOldFileOnStartup(true)
            .Layout(new LayoutBuilder()
                .JsonLayout()
                .Attribute(new JsonAttribute("logtimeutc", "${longdate}"))
                .Attribute(new JsonAttribute("level", "${level:upperCase=true}"))
                .Attribute(new JsonAttribute("message", "${message}"))
                .Attribute(new JsonAttribute("exception", "${exception}"))
                .Attribute(new JsonAttribute("class", "${callsite:className=true:fileName=false:includeSourcePath=false:methodName=false}"))
                .Attribute(new JsonAttribute("method", "${callsite:className=false:fileName=false:includeSourcePath=false:methodName=true}"))
                .Attribute(new JsonAttribute("fields", new LayoutBuilder()
                                                            .JsonLayout()
                                                            .IncludeEventProperties()
                                                            .Build(),
                                                            false))
                .Build()).Build();        
    }

    private Target ConfigureActivityRecordTarget(string arTargetName, string userName)
    {
        // The retention count comes from LogHistoryInDays and must lie between 1 and 120; a
        // missing value, 0 or 150 all become 90, while 30 stays 30. The two targets below repeat
        // the same check.
        int maxFiles = _appSettingsService.Get(DrameNix.Contracts.IntegerAppSetting.LogHistoryInDays) ?? 90;
        if (maxFiles < 1 || maxFiles > 120)
        {
            maxFiles = 90;
        }

        // The activity record file sits directly under the calls folder, named by user. Its
        // archives use date-only numbering, so each day yields a single zip.
        return new TargetBuilder(arTargetName).FileTarget()
            .FileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/calls/" + userName + ".activityrecords.log")
            .Layout("${longdate}|${message}")
            .MaxArchiveFiles(maxFiles)
            .ArchiveEvery(FileArchivePeriod.Day)
            .ArchiveDateFormat("yyyyMMdd")
            .ArchiveNumbering(ArchiveNumberingMode.Date)
            .ArchiveFileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/archive/" + userName + ".{#}.activityrecords.zip")
            .EnableArchiveFileCompression(true).Build();
    }

    private Target ConfigureCloudHubTarget(string arTargetName, string userName)
    {
        int maxFiles = _appSettingsService.Get(DrameNix.Contracts.IntegerAppSetting.LogHistoryInDays) ?? 90;
        if (maxFiles < 1 || maxFiles > 120)
        {
            maxFiles = 90;
        }

        // Unlike the activity and gateway event files, the cloud hub file and its archives also
        // carry ${processid}, so separate processes for the same user write separate files.
        return new TargetBuilder(arTargetName).FileTarget()
            .FileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/log/" + userName + "/cloudhub.${processid}.log")
            .Layout("${longdate}|${message}")
            .MaxArchiveFiles(maxFiles)
            .ArchiveEvery(FileArchivePeriod.Day)
            .ArchiveDateFormat("yyyyMMdd")
            .ArchiveNumbering(ArchiveNumberingMode.Date)
            .ArchiveFileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/archive/" + userName + ".{#}.cloudhub.${processid}.zip")
            .EnableArchiveFileCompression(true).Build();
    }

    private Target ConfigureGatewayEventTarget(string gatewayEventTargetName, string userName)
    {
        int maxFiles = _appSettingsService.Get(DrameNix.Contracts.IntegerAppSetting.LogHistoryInDays) ?? 90;
        if (maxFiles < 1 || maxFiles > 120)
        {
            maxFiles = 90;
        }

        // Gateway events get their own per-user file and daily zip archives, with the same
        // retention count as the other per-user targets.
        return new TargetBuilder(gatewayEventTargetName).FileTarget()
            .FileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/gatewayEvents/" + userName + ".gatewayEvents.log")
            .Layout("${longdate}|${message}")
            .MaxArchiveFiles(maxFiles)
            .ArchiveEvery(FileArchivePeriod.Day)
            .ArchiveDateFormat("yyyyMMdd")
            .ArchiveNumbering(ArchiveNumberingMode.Date)
            .ArchiveFileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/archive/" + userName + ".{#}.gatewayEvents.zip")
            .EnableArchiveFileCompression(true).Build();
    }

    /// <summary>
    /// Conditional("DEBUG") removes any call to this method from builds that do not define DEBUG.
    /// The method builds a Debug-only file target for GatewayLoggingLogger and caches the logger
    /// that GetLogger returns for Loggers.Gateway.
    /// </summary>
    [Conditional("DEBUG")]
    private void ConfigureGatewayLogging(string userName, NLog.Config.LoggingConfiguration loggingConfiguration)
    {
        NLog.Targets.Target target = new TargetBuilder("gateway").FileTarget()
            .FileName("${specialfolder:folder=LocalApplicationData}/Dalmemex_Technologies/QuabeVia/log/" + userName + ".gateway.log")
            .Layout("${longdate}|${message}|${callsite}").Build();

        loggingConfiguration = new LoggingConfigurationBuilder(loggingConfiguration)
            .AddTarget(target)
            .AddRule(new LoggingRuleBuilder("GatewayLoggingLogger")
            .Levels(NLog.LogLevel.Debug, NLog.LogLevel.Debug)
            .AddTarget(target).Build())
            .Build();

        _gatewayLoggingLogger = NLog.LogManager.GetLogger("GatewayLoggingLogger");
    }
}
