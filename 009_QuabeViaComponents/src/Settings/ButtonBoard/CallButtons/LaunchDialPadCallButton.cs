using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    /// <summary>
    /// It stays selectable when added to or removed from a key, since it can sit on several keys
    /// at once.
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
                IsSelectable = true;
            }
        }

        public override bool IsPinable => true;
    }
}
