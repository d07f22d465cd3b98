/*
 * Builds one NLog logging rule in place: each call changes the rule created in the constructor and
 * returns the builder, and Build returns that same rule, as AddLogger and InsertLogger use it.
 */
using C9Logging.Contracts;

namespace DrameNix.Common.Components.Logging;

internal class LoggingRuleBuilder
{
    private NLog.Config.LoggingRule _loggingRule;
        
    public LoggingRuleBuilder(string ruleName)
    {
        _loggingRule = new NLog.Config.LoggingRule(ruleName);
    }

    public LoggingRuleBuilder Levels(NLog.LogLevel minLevel, NLog.LogLevel maxLevel)
    {
        // Takes NLog levels directly, unlike FinalMinLevel, which takes the contracts level type
        // and converts it with ToNLogLevel.
        _loggingRule.SetLoggingLevels(minLevel, maxLevel);
        return this;
    }   

    public LoggingRuleBuilder LoggerNamePattern(string pattern)
    {
        _loggingRule.LoggerNamePattern = pattern;
        return this;
    }
        
    public LoggingRuleBuilder AddTarget(NLog.Targets.Target target)
    {
        // No duplicate check: adding the same target twice lists it twice in the rule.
        _loggingRule.Targets.Add(target);
        return this;
    }
        
    public LoggingRuleBuilder AddTargets(params NLog.Targets.Target[] targets)
    {
        foreach (NLog.Targets.Target target in targets)
        {
            _loggingRule.Targets.Add(target);
        }
            
        return this;
    }

    public LoggingRuleBuilder Final(bool final = true)
    {
        // A final rule stops NLog from passing matching events on to later rules.
        _loggingRule.Final = final;
            
        return this;
    }

    public LoggingRuleBuilder FinalMinLevel(LogLevel level)
    {
        _loggingRule.FinalMinLevel = level.ToNLogLevel();

        return this;
    }
        
    public LoggingRuleBuilder AddFilter(NLog.Filters.Filter filter)
    {
        _loggingRule.Filters.Add(filter);
        return this;
    }

    public LoggingRuleBuilder AddChildRule(NLog.Config.LoggingRule rule)
    {
        _loggingRule.ChildRules.Add(rule);
        return this;
    }

    public NLog.Config.LoggingRule Build()
    {
        return _loggingRule;
    }
}
