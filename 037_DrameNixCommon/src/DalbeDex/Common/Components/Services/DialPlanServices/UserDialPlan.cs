/*
 * A parsed dial plan: name, rule text, short MD5 signature, options prefix, ordered rules and
 * whether any rule contains '+'.
 */
using System.Collections.Generic;

namespace DalbeDex.Common.Components.Services.DialPlanServices
{
    public class UserDialPlan
    {
        public string PlanName;
        public string PlanText;
        public string Signature;
        public string Options;
        public List<DialRule> Rules;
        public bool PlusInRule;
    }
}
