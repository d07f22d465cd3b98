/*
 * Chain step for choosing the user's own group. It accepts a parameter that has either a self
 * group or a user with at least one group. The step is skipped when the self group is already set.
 */
using System;
using System.Linq;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationChooseSelfGroupChainable : ButtonCreationChainableBase<ButtonCreationParameter>
    {
        public override Type View => typeof(IButtonCreationChooseSelfGroupView);
        public override Type ViewModel => typeof(IButtonCreationChooseSelfGroupViewModel);

        protected override bool ParameterSanityCheck()
        {
            // Because && binds tighter than ||, this rejects a null parameter or one where both
            // SelfGroup and Self are null.
            if (Parameter == null || Parameter.SelfGroup == null && Parameter.Self == null)
                return false;

            if (Parameter.SelfGroup == null && Parameter.Self != null && !Parameter.Self.Groups.Any())
                return false;

            return true;
        }

        public override bool ShouldSkip()
        {
            return Parameter.SelfGroup != null;
        }

        public override object GetParamForNextViewWhenCurrentIsSkipped()
        {
            // When no group is preset, this falls back to the user's first group, which the sanity
            // check guaranteed exists.
            var group = Parameter.SelfGroup ?? Parameter.Self.Groups.First();
            return new ButtonCreationParameter(Parameter.Self,
                                                   group,
                                                   Parameter.TargetUser,
                                                   Parameter.TargetGroup,
                                                   Parameter.CallType);
        }
    }
}
