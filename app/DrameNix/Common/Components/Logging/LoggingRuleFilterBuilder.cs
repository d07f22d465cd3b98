/*
 * Starting point for filter builders; WhenRepeated returns a new builder whose Build gives its own
 * configured filter.
 */
using NLog.Filters;

namespace DrameNix.Common.Components.Logging;

internal class LoggingRuleFilterBuilder
{
    protected NLog.Filters.Filter Filter;

    public WhenRepeatedFilterBuilder WhenRepeated()
    {
        return new WhenRepeatedFilterBuilder();
    }

    public NLog.Filters.Filter Build()
    {
        return Filter;
    }
}
