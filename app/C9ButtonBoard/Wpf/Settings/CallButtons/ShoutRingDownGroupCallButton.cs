/*
 * Pinnable entry for a shout or ring-down group; the caller supplies its key, name, type and click
 * mode, which defaults to Both. It is selectable only while no key holds it. Select and unselect
 * add or remove the key in AttachedToButtons and then recompute IsSelectable from the count.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public class ShoutRingDownGroupCallButton : CallButtonBase
    {
        public ShoutRingDownGroupCallButton(ILogService logService, string key, string name, 
                        DrameNix.Common.CallButtonType callButtonType, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both)
            : base(logService, key, name, callButtonType, mode) { }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
                AttachedToButtons.Add(button);
                IsSelectable = AttachedToButtons.Count == 0;
            }
        }

        public override void OnUnselected(BoardButton button)
        {
            if (button != null)
            {
                AttachedToButtons.Remove(button);
                // For example, when one key holds the entry, unselecting that key leaves a count
                // of zero and makes the entry selectable again.
                IsSelectable = AttachedToButtons.Count == 0;
            }
        }

        public override bool IsPinable => true;
    }
}
