using DrameNix.Contracts;
using System.Collections.Generic;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    /// <summary>
    /// Replay key that latches rather than acting momentarily. It stays selectable when added to or
    /// removed from a key, since it can sit on several keys at once.
    /// </summary>
    public class PlaybackCallButton : CallButtonBase
    {
        public PlaybackCallButton(ILogService logService) 
            : base(logService, "REPLAY", "REPLAY", CallButtonTypes.Function, ButtonBoardButtonClickMode.Latch)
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
