/*
 * C2C privacy key, pinable and Mometary. It adds or removes the given board key in
 * AttachedToButtons and keeps IsSelectable true throughout, allowing multiple placements. Null
 * buttons leave state unchanged.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;
 
namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    internal  class PrivacyC2CCallButton : CallButtonBase
    {
        public PrivacyC2CCallButton(ILogService logService) 
            : base(logService, "C2C Priv", "C2C Priv", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
                AttachedToButtons.Add(button);
                IsSelectable = true;
            }
        }

        public override void OnUnselected(BoardButton button)
        {
            if (button != null)
            {
                AttachedToButtons.Remove(button);
                IsSelectable = true;
            }
        }

        public override bool IsPinable => true;
    }
}
