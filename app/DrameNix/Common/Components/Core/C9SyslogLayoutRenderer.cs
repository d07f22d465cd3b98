/*
 * NLog layout renderer registered as "c9syslog". It renders a log event as space-separated
 * key=value pairs: class, method, an error or action text, and every event property.
 */
using System.Linq;
using System.Text;
using NLog;
using NLog.LayoutRenderers;

namespace DrameNix.Common.Components.Core
{
    [LayoutRenderer("c9syslog")]
    public class C9SyslogLayoutRenderer : CallSiteLineNumberLayoutRenderer
    {
        protected override void Append(StringBuilder builder, LogEventInfo logEvent)
        {
            if (!string.IsNullOrEmpty(logEvent.LoggerName))
            {
                // Keeps only the last dotted segment, so a logger named "A.B.Foo" renders as
                // "class=Foo ".
                builder.Append("class=" + logEvent.LoggerName.Split('.').Last() + " ");
            }

            if (logEvent.HasStackTrace)
            {
                // Uses the outermost stack frame whose declaring type's full name equals the
                // logger name. If no frame matches, the output is "method= " with an empty name.
                var loggerFrame = logEvent.StackTrace.GetFrames()?.LastOrDefault(e => e.GetMethod().DeclaringType != null && e.GetMethod().DeclaringType.FullName == logEvent.LoggerName);
                builder.Append("method=" + loggerFrame?.GetMethod()?.Name + " ");
            }

            // Error and Fatal render as error="…", plus the exception message and stack trace when
            // there is one. Every other level renders as action="…".
            if ((logEvent.Level == LogLevel.Error) || (logEvent.Level == LogLevel.Fatal))
            {
                builder.Append("error=\"" + logEvent.FormattedMessage + "\" ");

                if (logEvent.Exception != null)
                {
                    builder.Append("exception=\"" + logEvent.Exception.Message + "\n" + logEvent.Exception.StackTrace + "\" :");
                }
            }
            else
            {
                builder.Append("action=\"" + logEvent.FormattedMessage + "\" ");
            }

            foreach (var property in logEvent.Properties)
            {
                // Each property is added as " key=value" with no quoting.
                builder.Append($" {property.Key}={property.Value}");
            }
        }
    }
}
