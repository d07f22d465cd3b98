/*
 * Defines the call type step of the button creation chain; the step is never skipped and accepts a
 * parameter only if it has the caller, the caller's groups, and a target group or target user.
 */
using System;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationChooseCallTypeChainable : ButtonCreationChainableBase<ButtonCreationParameter>
    {
        public override Type View => typeof(IButtonCreationChooseCallTypeView);
        public override Type ViewModel => typeof(IButtonCreationChooseCallTypeViewModel);


        protected override bool ParameterSanityCheck()
        {
            // Either a target group or a target user is enough, and the call type is not checked
            // because this step is where it gets chosen.
            if (Parameter == null || Parameter.Self == null || Parameter.Self.Groups == null
                || (Parameter.TargetGroup == null && Parameter.TargetUser == null))
            {
                return false;
            }

            return true;
        }

        public override bool ShouldSkip()
        {
            return false;
        }

        public override bool ShouldSkipWhenGoingPrevious()
        {
            return false;
        }

        public override object GetParamForNextViewWhenCurrentIsSkipped()
        {
            throw new InvalidOperationException("choose button type cannot be skipped");
        }
    }
}
