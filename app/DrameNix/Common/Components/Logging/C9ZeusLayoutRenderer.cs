using System.Collections.Generic;
using System.Linq;
using System.Text;
using NLog;
using NLog.LayoutRenderers;

namespace DrameNix.Common.Components.Logging;

/// <summary>
/// Layout renderer that formats log messages by appending the message, exception (if any), and any custom log properties.
/// </summary>
[LayoutRenderer("c9zeus")]
public class C9ZeusLayoutRenderer : LayoutRenderer
{
    /// <summary>
    /// List of property keys to exclude when rendering log properties.
    /// </summary>
    public static List<string> ExcludeProperties { get; } = new List<string>();

    /// <summary>
    /// Appends the formatted log message, any exception, and custom properties to the provided <see cref="StringBuilder"/>.
    /// The layout: [Message] [Property1]=[Value1] [Property2]=[Value2] ... Exception=[Exception]
    /// </summary>
    /// <param name="builder">The <see cref="StringBuilder"/> to append the rendered log message to.</param>
    /// <param name="logEvent">The log event information containing the message, exception, and properties.</param>
    protected override void Append(StringBuilder builder, LogEventInfo logEvent)
    {
        // Log the message
        builder.Append(logEvent.FormattedMessage);

        // Write the other values
        foreach (KeyValuePair<object, object> keyValue in logEvent.Properties)
        {
            // Check that the key is a string and is not in the exclude list
            if (keyValue.Key is string && !ExcludeProperties.Any(ppty => ppty.Equals((string) keyValue.Key)))
            {
                // Only string keys are written. Excluded names are matched exactly and are
                // case-sensitive. The formatted message is written before the properties.
                builder.Append(string.Format(" {0}={1}", keyValue.Key, keyValue.Value));
            }
        }

        // Write any exception
        if (logEvent.Exception != null)
        {
            // The exception is written last, after all the properties. Its text comes from the
            // exception's ToString output.
            builder.Append(string.Format(" Exception={0}", logEvent.Exception));
        }
    }
}
