/*
 * RD privacy key that mirrors the other multi-placement function keys: it tracks attached board
 * keys, remains selectable after each add or remove, skips null buttons and can be pinned.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;
 
namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    internal class PrivacyRdCallButton : CallButtonBase
    {
        public PrivacyRdCallButton(ILogService logService) 
            : base(logService, "RD Priv", "RD Priv", CallButtonTypes.Function, ButtonBoardButtonClickMode.Mometary)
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
