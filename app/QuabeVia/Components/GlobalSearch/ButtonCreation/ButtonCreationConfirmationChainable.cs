/*
 * Final confirmation step of the chain: it requires own and target groups and a ShoutDown or
 * RingDown call type, and is never skipped in either direction.
 */
using MineTra.Contracts;
using System;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationConfirmationChainable : ButtonCreationChainableBase<ButtonCreationParameter>
    {
        public override Type View => typeof(IButtonCreationConfirmationView);

        public override Type ViewModel => typeof(IButtonCreationConfirmationViewModel);

        protected override bool ParameterSanityCheck()
        {
            if (Parameter == null || Parameter.SelfGroup == null || Parameter.TargetGroup == null ||
                (Parameter.CallType != CallType.ShoutDown &&
                 Parameter.CallType != CallType.RingDown))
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
            // Returns null because this step is never skipped.
            return null;
        }
    }
}
