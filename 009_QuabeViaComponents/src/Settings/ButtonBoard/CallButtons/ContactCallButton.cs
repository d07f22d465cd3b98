/*
 * A contact speed-dial entry that stores a default extension and can occupy only one key at a
 * time.
 */
using DrameNix.Contracts;
using C9Logging.Contracts;
 
namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    public class ContactCallButton : CallButtonBase
    {
        public string DefaultExtension { get; }

        public ContactCallButton(ILogService logService, string key, string name, string defaultExtension, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both) 
            : base(logService, key, name, CallButtonTypes.SpeedDial, mode)
        {
            DefaultExtension = defaultExtension;
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
                AttachedToButtons.Add(button);
                // Count is at least 1 after the add, so this always makes the contact
                // unselectable. Removing its last key restores selectability.
                IsSelectable = AttachedToButtons.Count == 0;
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
