/*
 * Chain step for choosing the target group. It accepts a parameter that has either a target group
 * or a target user with at least one group. The step is skipped when the target group is already
 * set.
 */
using System;
using System.Linq;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationChooseTargetGroupChainable : ButtonCreationChainableBase<ButtonCreationParameter>
    {
        public override Type View => typeof(IButtonCreationChooseTargetGroupView);
        public override Type ViewModel => typeof(IButtonCreationChooseTargetGroupViewModel);

        protected override bool ParameterSanityCheck()
        {
            // Because && binds tighter than ||, this rejects a null parameter or one that has
            // neither a target group nor a target user.
            if (Parameter == null || Parameter.TargetGroup == null && Parameter.TargetUser == null)
                return false;

            if (Parameter.TargetGroup == null && Parameter.TargetUser != null && !Parameter.TargetUser.Groups.Any())
                return false;

            return true;
        }

        public override bool ShouldSkip()
        {
            return Parameter.TargetGroup != null;
        }

        public override object GetParamForNextViewWhenCurrentIsSkipped()
        {
            // Uses the preset target group, otherwise the target user's first group; the sanity
            // check ensures that user has at least one.
            var group = Parameter.TargetGroup ?? Parameter.TargetUser.Groups.First();
            return new ButtonCreationParameter(Parameter.Self,
                                                   Parameter.SelfGroup,
                                                   Parameter.TargetUser,
                                                   group,
                                                   Parameter.CallType);
        }
    }
}
