/*
 * Defines the own group step of the button creation chain; the step is skipped in both directions
 * whenever the parameter already names the caller's group, and it then forwards the parameter with
 * that group.
 */
using System;
using System.Linq;
using MineTra.Contracts;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationChooseSelfGroupChainable : ButtonCreationChainableBase<ButtonCreationParameter>
    {
        public override Type View => typeof(IButtonCreationChooseSelfGroupView);
        public override Type ViewModel => typeof(IButtonCreationChooseSelfGroupViewModel);

        /// <summary>
        /// Valid only with a Shoutdown or Ringdown call type, and with either a chosen own group or
        /// a caller who has at least one group.
        /// </summary>
        protected override bool ParameterSanityCheck()
        {
            if (Parameter == null || (Parameter.SelfGroup == null && Parameter.Self == null))
            {
                return false;
            }

            if (Parameter.CallType != CallType.ShoutDown && Parameter.CallType != CallType.RingDown)
            {
                return false;
            }

            if(Parameter.SelfGroup == null && Parameter.Self != null && !Parameter.Self.Groups.Any())
            {
                return false;
            }
            
            return true;
        }

        public override bool ShouldSkip()
        {
            return Parameter.SelfGroup != null;
        }

        public override bool ShouldSkipWhenGoingPrevious()
        {
            return ShouldSkip();
        }

        public override object GetParamForNextViewWhenCurrentIsSkipped()
        {
            // If SelfGroup is null, this falls back to the caller's first group. The sanity check
            // rejects a missing SelfGroup together with an empty group list, so First has a group
            // to return.
            var group = Parameter.SelfGroup ?? Parameter.Self.Groups.First();
            return new ButtonCreationParameter(Parameter.Self, group, Parameter.TargetUser, Parameter.TargetGroup, Parameter.IsSameFirm, Parameter.CallType);
        }
    }
}
