/*
 * Chain step for choosing the call type. It accepts only a parameter that has both a self group
 * and a target group, and never asks to be skipped. If it is skipped anyway, it passes the
 * parameter on with the call type forced to Shoutdown.
 */
using System;
using MineTra.Contracts;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationChooseCallTypeChainable : ButtonCreationChainableBase<ButtonCreationParameter>
    {
        public override Type View => typeof(IButtonCreationChooseCallTypeView);
        public override Type ViewModel => typeof(IButtonCreationChooseCallTypeViewModel);

        protected override bool ParameterSanityCheck()
        {
            if (Parameter == null || Parameter.SelfGroup == null || Parameter.TargetGroup == null)
                return false;

            return true;
        }

        public override bool ShouldSkip()
        {
            return false;
        }

        public override object GetParamForNextViewWhenCurrentIsSkipped()
        {
            // Self, self group, target user and target group are copied unchanged; only the call
            // type is replaced.
            return new ButtonCreationParameter(Parameter.Self,
                                               Parameter.SelfGroup,
                                               Parameter.TargetUser,
                                               Parameter.TargetGroup,
                                               CallType.Shoutdown);
        }
    }
}
