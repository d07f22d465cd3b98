/*
 * Pinnable speed dial call button for a contact, carrying a default extension. Selecting adds the
 * board button to AttachedToButtons and unselecting removes it; null buttons are ignored.
 */
using C9Logging.Contracts;
using DrameNix.Common;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public class ContactCallButton : CallButtonBase
    {
        public string DefaultExtension { get; }

        public ContactCallButton(ILogService logService, string key, string? name, string defaultExtension, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both)
            : base(logService, key, name, CallButtonType.SpeedDial, mode)
        {
            DefaultExtension = defaultExtension;
        }

        public override void OnSelected(BoardButton? button, ICallButton? previousSelectedItem)
        {
            if (button == null)
                return;

            AttachedToButtons.Add(button);

            // Selectable only while no board button holds it. After one attach it becomes
            // unselectable until that button is detached.
            IsSelectable = AttachedToButtons.Count == 0;
        }

        public override void OnUnselected(BoardButton? button)
        {
            if (button == null)
                return;

            AttachedToButtons.Remove(button);

            IsSelectable = AttachedToButtons.Count == 0;
        }

        public override bool IsPinable => true;
    }
}
