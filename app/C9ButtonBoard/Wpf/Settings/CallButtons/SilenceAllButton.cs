/*
 * Pinnable silence-all entry that can be shared across keys. Each non-null select logs a KPI, adds
 * the key to AttachedToButtons and keeps the entry selectable, and each non-null unselect removes
 * the key.
 */
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    class SilenceAllButton : CallButtonBase
    {
        public SilenceAllButton(ILogService logService) : 
            base(logService, ConstantNames.SilenceAll, ConstantNames.SilenceAll, DrameNix.Common.CallButtonType.Function)
        {
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
                // The KPI line is written on each non-null selection, before the key is attached.
                _logService.Kpi("Silence All button provisioned from button board");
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
