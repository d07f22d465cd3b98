/*
 * Builds up one NLog logging configuration in place through chained calls, each returning the
 * builder, and Build returns that same live object. Rules are addressed by their rule name and
 * targets by their target name, and most methods do nothing, with no error, when the named rule is
 * missing. Methods that add or remove targets keep the configuration's registered targets in step
 * with the targets listed in rules, using private helpers that compare target instances by
 * reference and names by exact, case-sensitive match.
 */
using System;
using System.Collections.Generic;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.Logging;

internal class LoggingConfigurationBuilder
{
    /// <summary>
    /// Set once in a constructor and never replaced, so every method and Build work on the same
    /// object.
    /// </summary>
    private NLog.Config.LoggingConfiguration _loggingConfiguration;

    public LoggingConfigurationBuilder()
    {
        _loggingConfiguration = new NLog.Config.LoggingConfiguration();
    }

    /// <summary>
    /// Copies into a fresh configuration, but the rule objects are added as they are, so changing a
    /// rule's levels or targets through this builder also changes it inside the source
    /// configuration.
    /// </summary>
    public LoggingConfigurationBuilder(NLog.Config.LoggingConfiguration loggingConfiguration)
    {
        if (loggingConfiguration == null)
        {
            // The exception does not name the parameter.
            throw new ArgumentNullException();
        }
            
        _loggingConfiguration = new NLog.Config.LoggingConfiguration();
            
        // Copy the targets
        foreach (NLog.Targets.Target target in loggingConfiguration.AllTargets)
        {
            _loggingConfiguration.AddTarget(target);
        }

        // Copy the rules
        foreach (NLog.Config.LoggingRule rule in loggingConfiguration.LoggingRules)
        {
            _loggingConfiguration.LoggingRules.Add(rule);
        }
    }
        
    public LoggingConfigurationBuilder AddRule(NLog.Config.LoggingRule rule)
    {
        if (rule == null)
        {
            throw new ArgumentNullException(nameof(rule));
        }

        // Rule names must be unique; with this check a second rule of the same name throws instead
        // of being added.
        if (_loggingConfiguration.FindRuleByName(rule.RuleName) != null)
        {
            throw new ArgumentException("A logging rule with the same name already exists.");
        }
            
        _loggingConfiguration.LoggingRules.Add(rule);
            
        return this;
    }

    public LoggingConfigurationBuilder InsertRule(NLog.Config.LoggingRule rule)
    {
        if (rule == null)
        {
            throw new ArgumentNullException(nameof(rule));
        }

        if (_loggingConfiguration.FindRuleByName(rule.RuleName) != null)
        {
            throw new ArgumentException("A logging rule with the same name already exists.");
        }

        // Index 0 puts the rule ahead of all others, so NLog evaluates it first and a final rule
        // here stops later rules for the loggers it matches.
        _loggingConfiguration.LoggingRules.Insert(0, rule);

        return this;
    }

    public LoggingConfigurationBuilder RemoveRuleByName(string name)
    {
        // The lookup result is ignored, so an unknown name is no error; targets used only by the
        // removed rule stay registered, unlike with RemoveLogger.
        _loggingConfiguration.RemoveRuleByName(name);
            
        return this;
    }

    public LoggingConfigurationBuilder AddTargetToLogger(string loggerName, NLog.Targets.Target target)
    {
        if (loggerName == null)
        {
            throw new ArgumentNullException(nameof(loggerName));
        }
            
        if (target == null)
        {
            throw new ArgumentNullException(nameof(target));
        }

        // When no rule has this name the whole method does nothing, with no error.
        NLog.Config.LoggingRule? loggingRule = _loggingConfiguration.FindRuleByName(loggerName);

        if (loggingRule != null)
        {
            // Ensure the target is in the lists of all targets
            NLog.Targets.Target? existingTarget = _loggingConfiguration.FindTargetByName(target.Name);
                
            // Reference comparison: a different instance with the same name is unregistered and
            // replaced by this one.
            if (existingTarget != target)
            {

                if (existingTarget != null)
                {
                    _loggingConfiguration.RemoveTarget(target.Name);
                }
                    
                _loggingConfiguration.AddTarget(target);
            }

            // Update the target in the logger
            foreach (NLog.Config.LoggingRule currentLoggingRule in _loggingConfiguration.LoggingRules)
            {
                // This loop covers every rule, not only the named one. A rule holding another
                // instance with the same name gets it swapped for the new target, appended at the
                // end of its list; a rule with no target of that name gets it only if it is the
                // named rule. Example: rules A and B both list an old target named file;
                // AddTargetToLogger("A", newFile) leaves newFile in both A and B.
                NLog.Targets.Target? existingTargetInRule = FindTargetInRule(target.Name, currentLoggingRule);

                if (existingTargetInRule != target)
                {
                    if (existingTargetInRule != null)
                    {
                        currentLoggingRule.Targets.Remove(existingTargetInRule);
                        currentLoggingRule.Targets.Add(target);
                    }
                    else
                    {
                        if (currentLoggingRule == loggingRule)
                        {
                            currentLoggingRule.Targets.Add(target);
                        }
                    }
                }
            }
        }
            
        return this;
    }

    public LoggingConfigurationBuilder RemoveTargetFromLogger(string loggerName, string targetName)
    {
        NLog.Config.LoggingRule? loggingRule = _loggingConfiguration.FindRuleByName(loggerName);

        if (loggingRule != null)
        {
            // No null checks here; an unknown rule or target name leaves everything unchanged.
            NLog.Targets.Target? existingTargetInRule = FindTargetInRule(targetName, loggingRule);

            if (existingTargetInRule != null)
            {
                loggingRule.Targets.Remove(existingTargetInRule);
                    
                // The target is unregistered from the configuration only when no remaining rule
                // lists this exact instance.
                if (!IsTargetUsed(existingTargetInRule))
                {
                    _loggingConfiguration.RemoveTarget(targetName);
                }
            }
        }
            
        return this;
    }

    public LoggingConfigurationBuilder DisableRuleLoggingForLevel(string name, LogLevel level)
    {
        NLog.Config.LoggingRule? loggingRule = _loggingConfiguration.FindRuleByName(name);

        if (loggingRule != null)
        {
            // Levels come from the contracts LogLevel type and are mapped to NLog levels by
            // ToNLogLevel; an unknown rule name is ignored.
            loggingRule.DisableLoggingForLevel(level.ToNLogLevel());
        }
            
        return this;
    }

    public LoggingConfigurationBuilder DisableRuleLoggingForLevels(string name, LogLevel minLevel, LogLevel maxLevel)
    {
        NLog.Config.LoggingRule? loggingRule = _loggingConfiguration.FindRuleByName(name);

        if (loggingRule != null)
        {
            // Walks from minLevel to maxLevel inclusive with the type's increment; if minLevel is
            // above maxLevel the loop body never runs and nothing changes.
            for (LogLevel level = minLevel; level <= maxLevel; ++level)
            {
                loggingRule.DisableLoggingForLevel(level.ToNLogLevel());
            }
        }
            
        return this;
    }

    public LoggingConfigurationBuilder EnableRuleLoggingForLevel(string name, LogLevel level)
    {
        NLog.Config.LoggingRule? loggingRule = _loggingConfiguration.FindRuleByName(name);

        if (loggingRule != null)
        {
            loggingRule.EnableLoggingForLevel(level.ToNLogLevel());
        }
            
        return this;
    }


    public LoggingConfigurationBuilder EnableRuleLoggingForLevels(string name, LogLevel minLevel, LogLevel maxLevel)
    {
        NLog.Config.LoggingRule? loggingRule = _loggingConfiguration.FindRuleByName(name);

        if (loggingRule != null)
        {
            for (LogLevel level = minLevel; level <= maxLevel; ++level)
            {
                loggingRule.EnableLoggingForLevel(level.ToNLogLevel());
            }
        }
            
        return this;
    }

    public LoggingConfigurationBuilder SetRuleLoggingLevels(string name, LogLevel minLevel, LogLevel maxLevel)
    {
        NLog.Config.LoggingRule? loggingRule = _loggingConfiguration.FindRuleByName(name);

        if (loggingRule != null)
        {
            // Visits every level from Trace to Fatal, so levels outside the range are switched off
            // even if enabled earlier; minLevel equal to maxLevel leaves only that level on, and
            // minLevel above maxLevel switches every level off.
            for (LogLevel level = LogLevel.Trace; level <= LogLevel.Fatal; ++level)
            {
                if (level < minLevel ||
                    level > maxLevel)
                {
                    loggingRule.DisableLoggingForLevel(level.ToNLogLevel());
                }
                else
                {
                    loggingRule.EnableLoggingForLevel(level.ToNLogLevel());
                }
            }
        }
            
        return this;
    }

    public bool IsLoggingEnabledForLevel(string name, LogLevel level)
    {
        NLog.Config.LoggingRule? loggingRule = _loggingConfiguration.FindRuleByName(name);

        // A missing rule gives false rather than an error.
        return loggingRule != null && loggingRule.IsLoggingEnabledForLevel(level.ToNLogLevel());
    }

    public LoggingConfigurationBuilder AddTarget(NLog.Targets.Target target)
    {
        if (target == null)
        {
            throw new ArgumentNullException(nameof(target));
        }

        // When a target with the same name is already registered, the existing instance is kept
        // and the passed one is dropped without notice, unlike AddTargetToLogger, which replaces
        // it.
        if (_loggingConfiguration.FindTargetByName(target.Name) == null)
        {
            _loggingConfiguration.AddTarget(target);
        }
            
        return this;
    }
        
    public LoggingConfigurationBuilder AddTargets(params NLog.Targets.Target[] targets)
    {
        // Same rule per element as AddTarget, but without null checks: a null array or a null
        // entry fails with NullReferenceException.
        foreach (NLog.Targets.Target target in targets)
        {
            if (_loggingConfiguration.FindTargetByName(target.Name) == null)
            {
                _loggingConfiguration.AddTarget(target);
            }
        }
            
        return this;
    }

    public LoggingConfigurationBuilder RemoveTargetByName(string name)
    {
        // Detaches every target with this name from all rules before unregistering it, so no rule
        // keeps pointing at the removed target.
        foreach (NLog.Config.LoggingRule rule in _loggingConfiguration.LoggingRules)
        {
            NLog.Targets.Target? target = FindTargetInRule(name, rule);

            if (target != null)
            {
                rule.Targets.Remove(target);
            }
        }
            
        _loggingConfiguration.RemoveTarget(name);
            
        return this;
    }

    /// <summary>
    /// Adds a final logging rule to the end of the rule list.
    /// Also adds any of the targets that are not yet in the logging configuration.
    /// </summary>
    public LoggingConfigurationBuilder AddLogger(string name, string loggerNamePattern, NLog.LogLevel minLevel, NLog.LogLevel maxLevel, params NLog.Targets.Target[] targets)
    {
        // Must ensure there isn't a logging rule with the same name
        if (_loggingConfiguration.FindRuleByName(name) != null)
        {
            throw new ArgumentException("A logging rule with this name already exists.");
        }

        // Make sure the targets all exist
        List<NLog.Targets.Target> allTargets = new List<NLog.Targets.Target>();

        // Targets are matched by name: an already registered target with the same name goes into
        // the new rule in place of the passed instance, and only unknown targets are registered.
        // Example: if file is registered and another instance also named file is passed, the rule
        // gets the registered one. The rule is built final, so loggers it matches are not passed
        // on to later rules.
        foreach (NLog.Targets.Target target in targets)
        {
            NLog.Targets.Target? existingTarget = _loggingConfiguration.FindTargetByName(target.Name);

            if (existingTarget == null)
            {
                _loggingConfiguration.AddTarget(target);

                allTargets.Add(target);
            }
            else
            {
                allTargets.Add(existingTarget);
            }
        }

        // Add the logging rule to the end of the rule list
        _loggingConfiguration.LoggingRules.Add(
            new LoggingRuleBuilder(name)
                .LoggerNamePattern(loggerNamePattern)
                .Levels(minLevel, maxLevel)
                .AddTargets(allTargets.ToArray()).Final()
                .Build());
            
        return this;
    }

    public LoggingConfigurationBuilder InsertLogger(string name, string loggerNamePattern, NLog.LogLevel minLevel, NLog.LogLevel maxLevel, params NLog.Targets.Target[] targets)
    {
        // Must ensure there isn't a logging rule with the same name
        if (_loggingConfiguration.FindRuleByName(name) != null)
        {
            throw new ArgumentException("A logging rule with this name already exists.");
        }

        // Make sure the targets all exist
        List<NLog.Targets.Target> allTargets = new List<NLog.Targets.Target>();

        // Same target matching as AddLogger; the difference is that the rule goes to the front of
        // the list, so its final flag hides every later rule for the loggers it matches.
        foreach (NLog.Targets.Target target in targets)
        {
            NLog.Targets.Target? existingTarget = _loggingConfiguration.FindTargetByName(target.Name);

            if (existingTarget == null)
            {
                _loggingConfiguration.AddTarget(target);

                allTargets.Add(target);
            }
            else
            {
                allTargets.Add(existingTarget);
            }
        }

        // Add the logging rule to the start of the rule list
        _loggingConfiguration.LoggingRules.Insert(0, 
            new LoggingRuleBuilder(name)
                .LoggerNamePattern(loggerNamePattern)
                .Levels(minLevel, maxLevel)
                .AddTargets(allTargets.ToArray()).Final()
                .Build());

        return this;
    }

    public LoggingConfigurationBuilder RemoveLogger(string name)
    {
        NLog.Config.LoggingRule? rule = _loggingConfiguration.FindRuleByName(name);

        if (rule != null)
        {
            // Remove any targets that are not referenced by this rule and no other rule
            List<NLog.Targets.Target> allTargets = new List<NLog.Targets.Target>(rule.Targets);

            // Iterates a copy of the rule's targets; a target is unregistered only if no other
            // rule lists the same instance, and the rule itself is removed afterwards.
            allTargets.ForEach(target =>
            {
                if (target != null && !IsTargetUsedInOtherRule(target, rule))
                {
                    _loggingConfiguration.RemoveTarget(target.Name);
                }
            });

            // Remove the rule
            _loggingConfiguration.RemoveRuleByName(name);
        }
            
        return this;
    }

    public NLog.Config.LoggingConfiguration Build()
    {
        // Returns the live configuration, not a copy, so builder calls made after Build still
        // change what was returned.
        return _loggingConfiguration;
    }

    /// <summary>
    /// Compares by reference, so another instance with the same name does not count as used.
    /// </summary>
    private bool IsTargetUsed(NLog.Targets.Target target)
    {
        // Check if this target is used in any logging rule
        foreach (NLog.Config.LoggingRule rule in _loggingConfiguration.LoggingRules)
        {
            if (IsTargetUsedInRule(target, rule))
            {
                return true;
            }
        }

        return false;
    }

    private bool IsTargetUsedInRule(NLog.Targets.Target target, NLog.Config.LoggingRule rule)
    {
        // Check if this target is used in the logging rule provided
        foreach (NLog.Targets.Target t in rule.Targets)
        {
            if (t == target)
            {
                return true;
            }
        }
            
        return false;
    }
    /// <summary>
    /// Skips the given rule by reference, so RemoveLogger can ask whether any rule other than the
    /// one being removed still lists the target.
    /// </summary>
    private bool IsTargetUsedInOtherRule(NLog.Targets.Target target, NLog.Config.LoggingRule rule)
    {
        // Check if this target is used in any logging rule, except the logging rule provided
        foreach (NLog.Config.LoggingRule r in _loggingConfiguration.LoggingRules)
        {
            if (r != rule)
            {
                if (IsTargetUsedInRule(target, r))
                {
                    return true;
                }
            }
        }
            
        return false;
    }
        
    private NLog.Targets.Target? FindTargetInRule(string name, NLog.Config.LoggingRule rule)
    {
        foreach (NLog.Targets.Target target in rule.Targets)
        {
            // First match wins; the name comparison is exact and case-sensitive.
            if (target.Name.Equals(name))
            {
                return target;
            }
        }

        return null;
    }
}
