/*
 * Configures one NLog WhenRepeated filter created in the constructor, each setter writing directly
 * onto it and returning the builder; the inherited Build returns that filter, ready to add to a
 * rule through LoggingRuleBuilder.AddFilter.
 */
using NLog;
using NLog.Filters;
using NLog.Layouts;

namespace DrameNix.Common.Components.Logging;

internal class WhenRepeatedFilterBuilder : LoggingRuleFilterBuilder
{
    public WhenRepeatedFilterBuilder()
    {
        // Sets the inherited Filter field, which every setter below casts back to the concrete
        // filter type.
        Filter = new NLog.Filters.WhenRepeatedFilter();
    }
        
    /// <summary>
    /// The action is the filter result NLog applies to events judged repeats of an earlier one.
    /// </summary>
    public WhenRepeatedFilterBuilder Action(NLog.Filters.FilterResult action)
    {
        ((WhenRepeatedFilter) Filter).Action = action;
        return this;
    }
        
    /// <summary>
    /// Layout is declared on the LayoutBasedFilter base type, hence the different cast; the
    /// rendered layout is what identifies repeats.
    /// </summary>
    public WhenRepeatedFilterBuilder Layout(NLog.Layouts.Layout layout)
    {
        ((LayoutBasedFilter)Filter).Layout = layout;
        return this;
    }
        
    public WhenRepeatedFilterBuilder DefaultFilterCacheSize(int defaultFilterCacheSize)
    {
        ((WhenRepeatedFilter)Filter).DefaultFilterCacheSize = defaultFilterCacheSize;
        return this;
    }
        
    public WhenRepeatedFilterBuilder FilterCountMessageAppendFormat(string filterCountMessageAppendFormat)
    {
        ((WhenRepeatedFilter)Filter).FilterCountMessageAppendFormat = filterCountMessageAppendFormat;
        return this;
    }
        
    public WhenRepeatedFilterBuilder FilterCountPropertyName(string filterCountPropertyName)
    {
        ((WhenRepeatedFilter)Filter).FilterCountPropertyName = filterCountPropertyName;
        return this;
    }
        
    /// <summary>
    /// Defaults to true, so calling it without an argument turns the option on.
    /// </summary>
    public WhenRepeatedFilterBuilder IncludeFirst(bool includeFirst = true)
    {
        ((WhenRepeatedFilter)Filter).IncludeFirst = includeFirst;
        return this;
    }
        
    public WhenRepeatedFilterBuilder MaxFilterCacheSize(int maxFilterCacheSize)
    {
        ((WhenRepeatedFilter)Filter).MaxFilterCacheSize = maxFilterCacheSize;
        return this;
    }

    public WhenRepeatedFilterBuilder MaxLength(int maxLength)
    {
        ((WhenRepeatedFilter)Filter).MaxLength = maxLength;
        return this;
    }

    public WhenRepeatedFilterBuilder OptimizeBufferDefaultLength(int optimizeBufferDefaultLength)
    {
        ((WhenRepeatedFilter)Filter).OptimizeBufferDefaultLength = optimizeBufferDefaultLength;
        return this;
    }

    /// <summary>
    /// The builder's TimeOutSeconds maps to the filter's TimeoutSeconds property.
    /// </summary>
    public WhenRepeatedFilterBuilder TimeOutSeconds(int timeOutSeconds)
    {
        ((WhenRepeatedFilter)Filter).TimeoutSeconds = timeOutSeconds;
        return this;
    }
}
