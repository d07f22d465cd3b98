/*
 * Normal click mode, which takes every action from the base defaults.
 */
namespace DrameNix.Common.DialPadState.UIClickMode
{
    public class UIClickModeNormal : UIClickModeBase
    {
        public override UIClickMode Mode => UIClickMode.Normal;
    }
}
