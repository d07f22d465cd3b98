using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    /// <summary>
    /// Selectability rules here are asymmetric. Adding keeps it selectable, but removal leaves it
    /// selectable only once no buttons remain.
    /// </summary>
    public class HandsetToggleCallButton : CallButtonBase
    {
        public HandsetToggleCallButton(ILogService logService) 
            : base(logService, "Handset Toggle", "Handset Toggle", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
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
                IsSelectable = AttachedToButtons.Count == 0;
            }
        }

        public override bool IsPinable => false;
    }
}
