/*
 * Log message texts for the dial plan service; RuleSyntax and RuleInfo are prefixes joined to
 * detail text.
 */
namespace DalbeDex.Common.Components.Services.DialPlanServices
{
    public class MessagesDialPlan
    {
        public const string NoDialPlan = "Error: Plan missing.";
        public const string EmptyDialPlan = "Rules missing. Must have at least one rule.";
        public const string RuleSyntax = "Rule error: ";
        public const string RuleInfo = "Rule info: ";
    }
}
