/*
 * Pairs a hoot button's BtnInfo, which is fixed at construction, with a settable IsTalker flag.
 */
using DrameNix.Common.Models.Groups;

namespace C9CallTypes.Hoot.AdvancedSettings
{
    public class NonMultiCastHootButtonInfo
    {
        public NonMultiCastHootButtonInfo(BtnInfo buttonInfo)
        {
            BtnInfo = buttonInfo;
        }

        public BtnInfo BtnInfo { get; }

        public bool IsTalker { get; set; }
    }
}
