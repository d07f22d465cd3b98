/*
 * One compiled dial-plan rule: its source text, anchored pattern and transform commands.
 */
using System.Text.RegularExpressions;

namespace DalbeDex.Common.Components.Services.DialPlanServices
{
    public class DialRule
    {
        public string Text;
        public Regex Rule;
        public string Transform;
    }
}
