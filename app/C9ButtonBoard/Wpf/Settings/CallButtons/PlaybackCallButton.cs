/*
 * Pinnable replay entry, fixed to Latch click mode, that can be placed on several keys. Non-null
 * selects add the key to AttachedToButtons, non-null unselects remove it, and IsSelectable remains
 * true.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public class PlaybackCallButton : CallButtonBase
    {
        /// <summary>
        /// The click mode is fixed to Latch here, so callers cannot choose it.
        /// </summary>
        public PlaybackCallButton(ILogService logService) : 
            base(logService, ConstantNames.Replay, ConstantNames.Replay, DrameNix.Common.CallButtonType.Function, ButtonBoardButtonClickMode.Latch)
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
                // It stays selectable, since it can sit on several keys at once.
                IsSelectable = true;
            }
        }

        public override bool IsPinable => true;
    }
}
