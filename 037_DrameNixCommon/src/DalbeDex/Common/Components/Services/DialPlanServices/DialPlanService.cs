/*
 * Turns a dial plan text of comma-separated "pattern:transform" rules into anchored regular
 * expressions and rewrites dialed numbers with them. Setup reads the plan from the cached PBX
 * preferences, or builds a fallback rule from the extension length and outside-call prefix, and
 * hands it to UpdateDialPlan. UpdateDialPlan parses each rule through PlanRuleToRegx and swaps in
 * the finished plan through ActivateDialPlan. TranslateDialedNumber runs ApplyDialPlanRule, which
 * cleans the number, finds the first matching rule and applies its transform with
 * TranslateToDialable. All of these share the one active plan in _dialPlan, and TearDown puts the
 * empty plan back.
 */
using C9Logging.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using DrameNix.Common.Components.UserPreferences;

namespace DalbeDex.Common.Components.Services.DialPlanServices
{
    public class DialPlanService : IDialPlanService
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        public DialPlanService(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            // Starts with an empty plan so _dialPlan is never null; until Setup or UpdateDialPlan
            // runs, translation finds no rules and returns every number unchanged.
            ActivateDialPlan(null);
        }

        /// <summary>
        /// The active plan, replaced as a whole object rather than edited in place; UpdateDialPlan
        /// builds its rules on a new instance first.
        /// </summary>
        private UserDialPlan _dialPlan;

        private void ActivateDialPlan(UserDialPlan plan)
        {
            if (plan == null)
            {
                // Null stands for no plan: an empty instance with zero rules, which
                // ApplyDialPlanRule treats as nothing to translate.
                _dialPlan = new UserDialPlan() { PlanName = "", PlanText = "", Signature = "", Options = "", PlusInRule = false, Rules = new List<DialRule>() };
                return;
            }
            _dialPlan = plan;
        }

        public void UpdateDialPlan(string plan, string name, string options)
        {
            string PlanRegx = plan;

           // A blank plan is logged but still processed as an empty string, which yields an active
           // plan with no rules.
           if (string.IsNullOrWhiteSpace(PlanRegx))
            {
                _logService.Error(MessagesDialPlan.NoDialPlan);
                PlanRegx = string.Empty;
            }
            string Signature;
            // The signature is the first 11 characters of BitConverter's hyphenated hex, which is
            // the first four MD5 bytes as "XX-XX-XX-XX". It is taken over the full text before any
            // options prefix is split off.
            using (var md5 = MD5.Create())
            {
                Signature = BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(PlanRegx))).Substring(0, 11);
            }

            string Options = options;
            // Text before the first '(' becomes Options and replaces the options argument, so "opt
            // (9X.:r)" gives Options "opt" and rules "(9X.:r)". A '(' at position 0, or no '(' at
            // all, leaves the argument in place.
            int PosOfContextOps = PlanRegx.IndexOf("(");
            if (PosOfContextOps > 0)
            {
                Options = PlanRegx.Substring(0, PosOfContextOps).Trim();
                PlanRegx = PlanRegx.Substring(PosOfContextOps).Trim();
                if (string.IsNullOrWhiteSpace(PlanRegx))
                {
                    _logService.Error(MessagesDialPlan.NoDialPlan);
                    PlanRegx = string.Empty;
                }
            }

            string planName = name;
            if (string.IsNullOrWhiteSpace(planName)) planName = string.Empty;

            _logService.Info("Updated dial plan " + planName + ": \"" + PlanRegx + "\"");

            var newDialPlan = new UserDialPlan() { PlanName = planName, PlanText = PlanRegx, Signature = Signature, Options = Options, PlusInRule = false, Rules = new List<DialRule>() };

            // Drops every character outside the rule alphabet, trims spaces and outer parentheses
            // from both ends, then splits on commas. Lowercase 'c' is not kept, so only 'C' can
            // mark continuation.
            string[] rules = Regex.Replace(newDialPlan.PlanText, @"[^0-9\#\*\+\(\)rxpai,RXPAIC\[\]\. :-]", "", RegexOptions.Singleline)
                .Trim(new char[] { ' ', '(', ')' })
                .Split(new char[] { ',' });

            foreach (var planRuleText in rules)
            {
                try
                {
                    // Set from the raw text even if this rule later fails to compile; it makes
                    // ApplyDialPlanRule keep '+' instead of stripping it.
                    if (planRuleText.Contains("+"))
                        newDialPlan.PlusInRule = true;

                    // Spaces are removed and a ':' is appended so a rule without a transform still
                    // splits into two parts. "1XXX" becomes "1XXX:" with an empty transform, while
                    // "1XXX:r" keeps "r". Text after a second ':' is ignored.
                    var planRule = Regex.Replace(planRuleText, @"[ ]", "", RegexOptions.None) + ":";
                    var planRuleRegx = PlanRuleToRegx(planRule.Split(new char[] { ':' })[0]);
                    if (planRuleRegx != null)
                    {
                        var transformRule = planRule.Split(new char[] { ':' })[1];
                        // Text keeps the rule as written, spaces included.
                        var dialRule = new DialRule() { Text = planRuleText, Rule = new Regex(planRuleRegx, RegexOptions.Compiled), Transform = transformRule };
                        newDialPlan.Rules.Add(dialRule);
                    }
                }
                catch (Exception ex)
                {
                    // A bad rule, such as a reversed range the Regex constructor rejects, is
                    // logged and skipped; the remaining rules still load.
                    _logService.Error(ex, MessagesDialPlan.RuleSyntax + "Processing " + planRuleText);
                    continue;
                }
            }

            // Activated even when no rule compiled, replacing the previous plan.
            ActivateDialPlan(newDialPlan);
        }

        /// <summary>
        /// Builds "^...\Z" from a pattern. Digits are literal and '*', '#' and '+' are escaped. 'x'
        /// matches one digit, '#' or '*', 'X' matches one digit, and either followed by '.' matches
        /// 1 to 40 of them. '[' opens a class that accepts only digits, '-' and ']'. Any other
        /// character, an empty rule or an unclosed '[' logs and returns null. Example: "9XX."
        /// becomes "^9[\d][\d]{1,40}\Z".
        /// </summary>
        private string PlanRuleToRegx(string rule)
        {
            if (string.IsNullOrWhiteSpace(rule))
            {
                _logService.Error(MessagesDialPlan.RuleSyntax + "rule \"" + rule + "\" is empty");
                return null;
            }

            bool inMatch = false;
            int skipMatchDotCount = 0;

            var match = new StringBuilder("^");
            _logService.Info(MessagesDialPlan.RuleInfo + " rule scan : " + rule);

            for (int index = 0; index < rule.Length; index++)
            {
                // Consumes the '.' already folded into the preceding x or X repeat.
                if (skipMatchDotCount > 0)
                {
                    skipMatchDotCount--;
                }
                else if ((char.IsDigit(rule[index])))
                {
                    match.Append(rule[index]);
                }
                else if ((inMatch & rule[index] == '-'))
                {
                    match.Append('-');
                }
                else if ((inMatch & rule[index] == ']'))
                {
                    match.Append(']');
                    inMatch = false;
                }
                else if ((!inMatch & rule[index] == '*'))
                {
                    match.Append("\\*");
                }
                else if ((!inMatch & rule[index] == '+'))
                {
                    match.Append("[\\+]");
                }
                else if ((!inMatch & rule[index] == '#'))
                {
                    match.Append("\\#");
                }
                else if ((!inMatch & rule[index] == '['))
                {
                    match.Append('[');
                    inMatch = true;
                }
                else if ((!inMatch & rule[index] == 'x'))
                {
                    if (index + 1 < rule.Length && rule[index + 1] == '.')
                    {
                        match.Append("[\\d\\#\\*]{1,40}");
                        skipMatchDotCount = 1;
                    }
                    else
                    {
                        match.Append("[\\d\\#\\*]");
                    }
                }
                else if ((!inMatch & rule[index] == 'X'))
                {
                    if (index + 1 < rule.Length && rule[index + 1] == '.')
                    {
                        match.Append("[\\d]{1,40}");
                        skipMatchDotCount = 1;
                    }
                    else
                    {
                        match.Append("[\\d]");
                    }
                }
                else
                {
                    _logService.Error(MessagesDialPlan.RuleSyntax + string.Format("index {0} in {1}", index, rule));
                    return null;
                }
            }
            if (inMatch)
            {
                _logService.Error(MessagesDialPlan.RuleSyntax + "missing closing mark: \"" + rule + "\"");
                return null;
            }

            match.Append("\\Z");
            return match.ToString();
        }

        private readonly char[] _anyPost = ",pPwW".ToCharArray();
        private readonly char[] _anyTransform = "IRirC".ToCharArray();
        /// <summary>
        /// Applies transform commands left to right; each letter in _anyTransform is a command, and
        /// the text up to the next command letter is its argument. 'I' appends the argument, 'i'
        /// prepends it, 'R' drops the last character and 'r' the first, and 'C' sets
        /// continueAction. 'R' and 'r' ignore the argument and do nothing on an empty number.
        /// Example: "91234" with "rI0" gives "1234" then "12340".
        /// </summary>
        private string TranslateToDialable(string num, string spec, out bool continueAction)
        {
            int startIndex = 0;
            continueAction = false;

            if (string.IsNullOrWhiteSpace(spec)) return num;

            // Ends when IndexOfAny finds no further command letter, including after a command in
            // the last position.
            while (startIndex >= 0)
            {
                startIndex = spec.IndexOfAny(_anyTransform, startIndex);
                if ((startIndex > -1 & startIndex < spec.Length))
                {
                    char transFunc = spec[startIndex++];
                    var transContext = spec.Substring(startIndex).Split(_anyTransform)[0];

                    if (transFunc == 'I')               // after
                    {
                        if (!string.IsNullOrWhiteSpace(transContext))
                            num += transContext;
                    }
                    if (transFunc == 'i')               // before
                    {
                        if (!string.IsNullOrWhiteSpace(transContext))
                            num = transContext + num;
                    }
                    if (transFunc == 'R')               // remove after
                    {
                        if (num.Length > 0) num = num.Substring(0, num.Length - 1);
                    }
                    if (transFunc == 'r')               // remove before
                    {
                        if (num.Length > 0)
                            num = num.Substring(1);
                    }
                    if (transFunc == 'C')               // continue
                    {
                        continueAction = true;
                    }
                }
            }

            return num;
        }

        /// <summary>
        /// Besides the pause and wait letters, a comma also cuts the number, so "5551234p99" and
        /// "5551234,99" both become "5551234"; a leading cut character leaves an empty string.
        /// </summary>
        private string RemovePostNumber(string contactNumber)
        {
            //Strip everything after a dial pause P,p or wait W,w character
            var k = contactNumber.IndexOfAny(_anyPost);
            if (k >= 0)
                return contactNumber.Substring(0, k);
            return contactNumber;
        }

        /// <summary>
        /// Returns null to mean the number should stay as dialed. With no '+' rules, "+1 (555)
        /// 123-4567p12" loses "p12" and then the '+', and filters to "15551234567". If a rule
        /// matches, its transform result gets the '+' back in front. Post-dial digits are never
        /// part of a result.
        /// </summary>
        private string ApplyDialPlanRule(string inputNumber)
        {
            string resultNumber = string.Empty;

            if (inputNumber == null) return null;
            var nonPostNumber = RemovePostNumber(inputNumber);
            if (string.IsNullOrWhiteSpace(nonPostNumber)) return null;

            bool prefixPlussing = false;
            // Leading pluses are removed only when no rule uses '+', and remembered so the final
            // number can be prefixed again.
            if (!_dialPlan.PlusInRule)
            {
                while (nonPostNumber.StartsWith("+"))
                {
                    nonPostNumber = nonPostNumber.Substring(1);
                    prefixPlussing = true;
                }
            }

            // Keeps digits, '#' and '*', plus '+' when a rule uses it, and drops spaces, dashes,
            // brackets and letters.
            var filteredNumber = Regex.Replace(nonPostNumber, _dialPlan.PlusInRule ? @"[^+0-9\#\*]" : @"[^0-9\#\*]", "", RegexOptions.Singleline);
            resultNumber = filteredNumber;
            if (filteredNumber == string.Empty) return null;

            if (_dialPlan.Rules.Count < 1)
            {
                _logService.Info(MessagesDialPlan.EmptyDialPlan);
                return null;
            }

            bool ruleApplied = false;
            // Rules are tried in order and the first match wins, unless its transform has 'C'. In
            // that case its output becomes the input for the later rules only; earlier rules are
            // not tried again.
            for (var index = 0; index <= _dialPlan.Rules.Count - 1; index++)
            {
                var rule = _dialPlan.Rules[index];
                if (rule.Rule.IsMatch(filteredNumber))
                {
                    ruleApplied = true;
                    bool continueNext = false;
                    resultNumber = TranslateToDialable(filteredNumber, rule.Transform, out continueNext);
                    if (continueNext)
                    {
                        _logService.Info(MessagesDialPlan.RuleInfo + "Translated " + inputNumber + " to " + resultNumber + " continuing ...");
                        filteredNumber = resultNumber;
                    }
                    else
                    {
                        // The '+' goes back only on a rule that ends the search; if the last match
                        // used 'C', the loop ends without re-adding it.
                        if ((prefixPlussing & resultNumber.StartsWith("+") == false)) resultNumber = "+" + resultNumber;
                        break;
                    }
                }
            }
            if (ruleApplied)
            {
                _logService.Info(MessagesDialPlan.RuleInfo + "Finished translating " + inputNumber + " to " + resultNumber);
            }
            else
            {
                // No rule matched, so null makes the caller keep the original number.
                resultNumber = null;
            }

            return resultNumber;
        }

        /// <summary>
        /// Any exception during translation is logged and the original string is returned, so
        /// callers get the input back whenever no rule applies or processing fails.
        /// </summary>
        public string TranslateDialedNumber(string dialedNumber)
        {
            try
            {
                var newNumber = ApplyDialPlanRule(dialedNumber);
                return newNumber ?? dialedNumber;
            }
            catch (Exception e)
            {
                _logService.Error(e, MessagesDialPlan.RuleSyntax + "Processing " + dialedNumber);
            }
            return dialedNumber;
        }

        public string DialPlanName()
        {
            return _dialPlan?.PlanName ?? string.Empty;
        }

        /// <summary>
        /// Configured dialingRules win. Otherwise, with a positive extension length (5 when missing
        /// or unparsable) and an outside-call prefix, one rule of extensionLength+1 X's plus '.'
        /// prepends the prefix to numbers of at least extensionLength+1 digits. Length 5 and prefix
        /// "9" give "XXXXXX.:i9", turning "5551234" into "95551234" and leaving "12345" alone. If
        /// neither case applies, the current plan stays active.
        /// </summary>
        public void Setup()
        {
            var config = _userPreferenceCacheService.Pbx?.DialPlanInfo;
            if (!string.IsNullOrWhiteSpace(config?.dialingRules))
            {
                UpdateDialPlan(config.dialingRules, config.dialPlanName, "");
            }
            else
            {
                int extensionLength = 0;
                if (!int.TryParse(_userPreferenceCacheService.Pbx?.ExtensionLength, out extensionLength))
                {
                    extensionLength = 5;
                }
                var outsideCallPrefix = _userPreferenceCacheService.Pbx?.OutsideCallPrefix;
                if (extensionLength > 0 && !string.IsNullOrWhiteSpace(outsideCallPrefix))
                {
                    var plan = new string('X', extensionLength + 1) + ".:i" + outsideCallPrefix;
                    UpdateDialPlan(plan, "Migrated", "");
                }
            }
        }

        /// <summary>
        /// Drops the plan back to the empty one used at construction.
        /// </summary>
        public void TearDown() => ActivateDialPlan(null);
    }
}
