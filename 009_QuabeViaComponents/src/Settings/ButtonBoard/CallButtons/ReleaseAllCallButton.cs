using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    /// <summary>
    /// Adding keeps it selectable, but after a removal it is selectable only when no placements
    /// remain.
    /// </summary>
    public class ReleaseAllCallButton : CallButtonBase
    {
        public ReleaseAllCallButton(ILogService logService) 
            : base(logService, "Call Release", "Call Release", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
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
