/*
 * Chain step for the confirmation dialog, resolved through its view and view-model interfaces. It
 * accepts only a parameter with both groups set and a call type of Pk or Vc, and it is never
 * skipped.
 */
using System;
using MineTra.Contracts;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationConfirmationChainable : ButtonCreationChainableBase<ButtonCreationParameter>
    {
        public override Type View { get { return typeof(IButtonCreationConfirmationView); } }
        public override Type ViewModel { get { return typeof(IButtonCreationConfirmationViewModel); } }

        protected override bool ParameterSanityCheck()
        {
            if (Parameter == null || Parameter.SelfGroup == null || Parameter.TargetGroup == null ||
            (Parameter.CallType != CallType.Pk && Parameter.CallType != CallType.Vc) )
                return false;

            return true;
        }

        public override bool ShouldSkip()
        {
            return false;
        }

        /// <summary>
        /// Since ShouldSkip is always false here, the chain service never asks this step for a skip
        /// parameter.
        /// </summary>
        public override object GetParamForNextViewWhenCurrentIsSkipped()
        {
            return null;
        }
    }
}
