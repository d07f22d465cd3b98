/*
 * Turns a dial plan text into ordered, compiled number-matching rules and applies them to dialed
 * numbers. UpdateDialPlan filters the text, splits it into comma-separated "pattern:transform"
 * rules, converts each pattern with PlanRuleToRegx and stores the result as the one active plan.
 * Setup builds the plan from user preferences, migrating older prefix settings, and TearDown
 * resets it to empty. TranslateDialedNumber cuts post-dial digits, cleans the number and runs
 * matching rules, returning the original number when no rule applies or an error occurs.
 */
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using C9Logging.Contracts;

namespace DalbeDex.Common.Components.Services.DialPlanServices
{
    /// <summary>
    /// Log message texts; RuleSyntax and RuleInfo serve as prefixes ahead of the details.
    /// </summary>
    public class MessagesDialPlan
    {
        public const string NoDialPlan = "Error: Plan missing.";
        public const string EmptyDialPlan = "Rules missing. Must have at least one rule.";
        public const string RuleSyntax = "Rule error: ";
        public const string RuleInfo = "Rule info: ";
    }

    /// <summary>
    /// Text is the rule as written, Rule its anchored compiled pattern, and Transform the action
    /// string after the colon.
    /// </summary>
    public class DialRule
    {
        public string   Text;
        public Regex    Rule;
        public string   Transform;
    }

    public class UserDialPlan
    {
        public string           PlanName;           // User friendly name
        public string           PlanText;           // e.g. (0XXX:-800,X.:iprefix,IC:-prfx,R:12345)
        public string           Signature;          // checksum
        public string           Options;
        /// <summary>
        /// True when any rule text, pattern or transform, contains '+'; it keeps '+' in cleaned
        /// input and stops leading '+' from being stripped.
        /// </summary>
        public bool             PlusInRule;
        public List<DialRule>   Rules;              // Compiled rules
    }

    public class DialPlanService : IDialPlanService
    {
        private readonly ILogService                _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private UserDialPlan                        _dialPlan;
        /// <summary>
        /// A number is cut at the first of these characters, e.g. "12345,678" and "12345p9" both
        /// become "12345".
        /// </summary>
        private readonly char[]                     _anyPost = ",pPwW".ToCharArray();
        /// <summary>
        /// Transform action letters; each action's argument is the text up to the next of these
        /// letters.
        /// </summary>
        private readonly char[]                     _anyTransform = "IRirC".ToCharArray();
        
        public DialPlanService(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;

            // Starting from an empty plan keeps _dialPlan non-null, and numbers pass through
            // unchanged until a plan is set.
            ActivateDialPlan(null);
        }

        private void ActivateDialPlan(UserDialPlan plan)
        {
            if (plan == null)
            {
                _dialPlan = new UserDialPlan
                {
                    PlanName    = "",
                    PlanText    = "",
                    Signature   = "",
                    Options     = "",
                    PlusInRule  = false,
                    Rules       = new List<DialRule>()
                };

                return;
            }

            _dialPlan = plan;
        }

        public void UpdateDialPlan(string plan, string name, string options)
        {
            var dialPlan = plan;

            if (string.IsNullOrWhiteSpace(dialPlan))
            {
                _logService.Error(MessagesDialPlan.NoDialPlan);

                dialPlan = string.Empty;
            }

            string sig;

            using (var md5 = MD5.Create())
            {
                // The signature is the first 11 characters of BitConverter's dashed hex, i.e. the
                // first four MD5 bytes in the form "AB-CD-EF-01", computed before options are
                // split off.
                sig = BitConverter.ToString(md5.ComputeHash(Encoding.ASCII.GetBytes(dialPlan))).Substring(0, 11);
            }

            var opt = options;

            // Text before a '(' past index 0 replaces the options argument; e.g. "opt (9X.:i0)"
            // gives options "opt" and plan "(9X.:i0)".
            var parenthesesIndex = dialPlan.IndexOf("(");

            if (parenthesesIndex > 0)
            {
                opt     = dialPlan.Substring(0, parenthesesIndex).Trim();
                dialPlan = dialPlan.Substring(parenthesesIndex).Trim();

                if (string.IsNullOrWhiteSpace(dialPlan))
                {
                    _logService.Error(MessagesDialPlan.NoDialPlan);

                    dialPlan = string.Empty;
                }
            }

            var planName = name;

            if (string.IsNullOrWhiteSpace(planName))
            {
                planName = string.Empty;
            }

            _logService.Info("Updated dial plan " + planName + ": \"" + dialPlan + "\"");

            var dp = new UserDialPlan
            {
                PlanName    = planName,
                PlanText    = dialPlan,
                Signature   = sig,
                Options     = opt,
                PlusInRule  = false,
                Rules       = new List<DialRule>()
            };

            // Everything except digits, # * + ( ) [ ] . : -, space, comma and the letters
            // rxpai/RXPAIC is dropped, then outer spaces and parentheses are trimmed and the text
            // is split at commas. An empty plan yields one empty rule, which PlanRuleToRegx
            // rejects.
            var justTheRules = Regex.Replace(dp.PlanText, "[^0-9\\#\\*\\+\\(\\)rxpai,RXPAIC\\[\\]\\. :-]", "", RegexOptions.Singleline)
                .Trim(new [] { ' ', '(', ')' }).Split(',');

            foreach (var s in justTheRules)
            {
                try
                {
                    if (s.Contains("+"))
                    {
                        dp.PlusInRule = true;
                    }

                    // The appended ':' ensures Split(':')[1] exists, so "911" becomes "911:" with
                    // an empty transform; only the text between the first and second colon is
                    // used.
                    var ss = Regex.Replace(s, "[ ]", "", RegexOptions.None) + ":";
                    var rule = PlanRuleToRegx(ss.Split(':')[0]);

                    if (rule == null) continue;

                    var trans = ss.Split(':')[1];
                    var nrule = new DialRule
                    {
                        Text = s,
                        Rule = new Regex(rule, RegexOptions.Compiled),
                        Transform = trans
                    };

                    dp.Rules.Add(nrule);
                }
                catch (Exception ee)
                {
                    _logService.Error(ee, MessagesDialPlan.RuleSyntax + "Processing " + s);
                }
            }

            ActivateDialPlan(dp);
        }

        /// <summary>
        /// Builds a pattern anchored by ^ and \Z; e.g. "9X." gives ^9[\d]{1,40}\Z and "[2-5]xx"
        /// gives ^[2-5][\d\#\*][\d\#\*]\Z. Inside brackets only digits, '-' and ']' are accepted.
        /// Any other character, an empty rule or an unclosed bracket is logged and returns null.
        /// </summary>
        private string PlanRuleToRegx(string rule)
        {
            if (string.IsNullOrWhiteSpace(rule))
            {
                _logService.Error(MessagesDialPlan.RuleSyntax + "rule \"" + rule + "\" is empty");
                return null;
            }

            var inBrackets  = false;
            var numbers     = 0;    // Variable number of characters in match
            var regx        = new StringBuilder("^");

            _logService.Info(MessagesDialPlan.RuleInfo + " rule scan : " + rule);

            for (var p = 0; p < rule.Length; p++)
            {
                // Skips the '.' after x or X, since that pair was already emitted as one
                // quantified class.
                if (numbers > 0)
                {
                    // This is the count for a number range
                    numbers--;

                    continue;
                }

                if (char.IsDigit(rule[p]))
                {
                    // Digit is easy
                    regx.Append(rule[p]);
                }
                else if (inBrackets & rule[p] == '-')
                {
                    // Inside brackets a dash is a range separator
                    regx.Append('-');
                }
                else if (inBrackets & rule[p] == ']')
                {
                    // Close bracket ends range definition
                    regx.Append(']');

                    inBrackets = false;
                }
                else if (!inBrackets & rule[p] == '*')
                {
                    regx.Append("\\*");
                }
                else if (!inBrackets & rule[p] == '+')
                {
                    regx.Append("[\\+]");
                }
                else if (!inBrackets & rule[p] == '#')
                {
                    regx.Append("\\#");
                }
                else if (!inBrackets & rule[p] == '[')
                {
                    // Open bracket starts a range definition
                    regx.Append('[');

                    inBrackets = true;
                }
                else if (!inBrackets & rule[p] == 'x')
                {
                    if (p + 1 < rule.Length && rule[p + 1] == '.')
                    {
                        // x. means any number of any digit
                        regx.Append("[\\d\\#\\*]{1,40}");

                        // Max 40 digit extension
                        numbers = 1;
                    }
                    else
                    {
                        // x = any digit
                        regx.Append("[\\d\\#\\*]");
                    }
                }
                else if (!inBrackets & rule[p] == 'X')
                {
                    if (p + 1 < rule.Length && rule[p + 1] == '.')
                    {
                        // X. means any number of digits
                        regx.Append("[\\d]{1,40}");

                        // Max 40 digit extension
                        numbers = 1;
                    }
                    else
                    {
                        // X = any digit
                        regx.Append("[\\d]");
                    }
                }
                else
                {
                    _logService.Error(MessagesDialPlan.RuleSyntax + string.Format("index {0} in {1}", p, rule));
                    return null;
                }
            }

            if (inBrackets)
            {
                _logService.Error(MessagesDialPlan.RuleSyntax + "missing closing mark: \"" + rule + "\"");
                return null;
            }

            regx.Append("\\Z");

            return regx.ToString();
        }

        private string TranslateToDialable(string num, string spec, out bool continueAction)
        {
            var nextIndex = 0;

            continueAction = false;

            if (string.IsNullOrWhiteSpace(spec)) return num;

            while (nextIndex >= 0)
            {
                nextIndex = spec.IndexOfAny(_anyTransform, nextIndex);

                // Once no action is left IndexOfAny returns -1, and continue falls to the loop
                // test, which ends the loop.
                if (!(nextIndex > -1 & nextIndex < spec.Length)) continue;

                var action = spec[nextIndex++];
                var delta = spec.Substring(nextIndex).Split(_anyTransform)[0];

                switch (action)
                {
                    case 'I':
                        // Add Suffix
                        if (string.IsNullOrWhiteSpace(delta)) break;

                        num += delta;

                        break;
                    case 'i':
                        // Add Prefix
                        if (string.IsNullOrWhiteSpace(delta)) break;

                        num = delta + num;

                        break;
                    case 'R':
                        // Remove Suffix
                        if (num.Length <= 0) break;

                        num = num.Substring(0, num.Length - 1);

                        break;
                    case 'r':
                        // Remove Prefix
                        if (num.Length <= 0) break;

                        num = num.Substring(1);

                        break;
                    case 'C':
                        // Continue
                        continueAction = true;
                        break;
                }
            }

            return num;
        }

        private string RemovePostNumber(string contactNumber)
        {
            var i = contactNumber.IndexOfAny(_anyPost);

            return i < 0 ? contactNumber : contactNumber.Substring(0, i);
        }

        private string ApplyDialPlanRule(string inputNumber)
        {
            var transformed = string.Empty;

            if (inputNumber == null)
            {
                return null;
            }

            var trimmedNumber = RemovePostNumber(inputNumber);

            if (string.IsNullOrWhiteSpace(trimmedNumber))
            {
                return null;
            }

            var hasPlusPrefix = false;

            // Leading pluses are stripped only when no rule mentions '+', and remembered so one
            // '+' is restored on the result; e.g. "+15551234" is matched as "15551234".
            if (!_dialPlan.PlusInRule)
            { 
                // Remove leading + if any before applying dialing plan if InRule does not use it
                while (trimmedNumber.StartsWith("+"))
                {
                    trimmedNumber = trimmedNumber.Substring(1);
                    hasPlusPrefix = true;
                }
            }

            // "(555) 123-4567" is matched as "5551234567".
            var cleanedInput = Regex.Replace(trimmedNumber, _dialPlan.PlusInRule ? "[^+0-9\\#\\*]" : "[^0-9\\#\\*]", "", RegexOptions.Singleline);

            transformed = cleanedInput;

            if(cleanedInput == string.Empty)
            {
                // No digits left after cleaning phone number
                return null;
            }

            if (_dialPlan.Rules.Count < 1)
            {
                _logService.Info(MessagesDialPlan.EmptyDialPlan);

                return null;
            }

            var foundRule = false;

            // Rules are tried in list order. A match with C passes its output to the later rules
            // and the search goes on; the first match without C ends it. If only C rules matched,
            // their last output is returned without restoring '+'.
            for (var i = 0; i <= _dialPlan.Rules.Count - 1; i++)
            {
                var r = _dialPlan.Rules[i];

                if (!r.Rule.IsMatch(cleanedInput)) continue;

                foundRule = true;

                var cont = false;
                
                transformed = TranslateToDialable(cleanedInput, r.Transform, out cont);

                if (cont)
                {
                    _logService.Info("Rule info: Translated " + inputNumber + " to " + transformed + " continuing ...");

                    cleanedInput = transformed;

                    continue;
                }

                if (!hasPlusPrefix || transformed.StartsWith("+")) break;

                transformed = "+" + transformed;

                break;
            }

            if (foundRule)
            {
                _logService.Info("Rule info: Finished translating " + inputNumber + " to " + transformed);
            }
            else
            {
                // No match yields null, which TranslateDialedNumber turns back into the original
                // input.
                transformed = null;
            }

            return transformed;
        }

        // Interface

        public string TranslateDialedNumber(string dialedNumber)
        {
            // A null result or any exception gives the caller its input back.
            try
            {
                var t = ApplyDialPlanRule(dialedNumber);

                return t ?? dialedNumber;
            }
            catch (Exception ee)
            {
                _logService.Error(ee, MessagesDialPlan.RuleSyntax + "Processing " + dialedNumber);
            }

            return dialedNumber;
        }

        public string DialPlanName()
        {
            return _dialPlan?.PlanName ?? string.Empty;
        }

        public void Setup()
        {
            var dialPlan = _userPreferenceCacheService.Pbx?.DialPlanInfo;
            if (!string.IsNullOrWhiteSpace(dialPlan?.dialingRules))
            {
                // Set dialing plan
                UpdateDialPlan(dialPlan.dialingRules, dialPlan.dialPlanName, "");
            }
            else
            {
                // Handle unmigrated instances
                var length = 0;

                // A missing or unparsable ExtensionLength counts as 5.
                if (!int.TryParse(_userPreferenceCacheService.Pbx?.ExtensionLength, out length))
                {
                    length = 5;
                }
                
                // The migrated rule is length+1 X's followed by '.', so only numbers longer than
                // an extension get the outside prefix. With length 5 and prefix "9", "XXXXXX.:i9"
                // turns "5551234" into "95551234" and leaves "12345" unchanged. Without a prefix
                // the active plan is left as it was.
                if (length > 0 && !string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx?.OutsideCallPrefix))
                {
                    // Pretends there is a new dial plan in PBX _userPreferenceCacheService.Pbx.DialPlanInfo

                    var ext = new string('X', length + 1);

                    var plan = ext + ".:i" + _userPreferenceCacheService.Pbx.OutsideCallPrefix;

                    UpdateDialPlan(plan, "Migrated", "");
                }
            }
        }

        public void TearDown()
        {
            // After the reset, translations return their input unchanged.
            ActivateDialPlan(null);
        }
    }
}
