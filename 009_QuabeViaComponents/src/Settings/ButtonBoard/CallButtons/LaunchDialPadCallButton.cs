using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    /// <summary>
    /// Adding keeps the button selectable, while removing keeps it selectable only if no placements
    /// remain.
    /// </summary>
    internal class LaunchDialPadCallButton : CallButtonBase
    {
        public LaunchDialPadCallButton(ILogService logService) 
            : base(logService, "DialPad", "DialPad", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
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

        public override bool IsPinable => true;
    }
}
