/*
 * Speed dial call button for CDT that can be selected only after lines are provisioned. It starts
 * unselectable. The two provisioning flags and every attach or detach all pass through
 * UpdateIsSelectable, which also refreshes ToolTip.
 */
using C9Logging.Contracts;
using DrameNix.Common;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public class CdtSpeedDialCallButton : CallButtonBase
    {
        public string PreferredLine { get; }

        private bool _anyLineProvisioned;
        private bool _preferredLineProvisioned;

        public CdtSpeedDialCallButton(ILogService logService, string key, string? name, string preferredLine, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both)
            : base(logService, key, name, CallButtonType.SpeedDial, mode)
        {
            PreferredLine = preferredLine;
            _anyLineProvisioned = false;
            _preferredLineProvisioned = false;
            IsSelectable = false;
        }

        private void UpdateIsSelectable()
        {
            // Requires no attached button and both flags true. With both flags set and one button
            // attached it is not selectable, and detaching that button makes it selectable again.
            IsSelectable = AttachedToButtons.Count == 0 && _anyLineProvisioned && _preferredLineProvisioned;
            RaisePropertyChanged(nameof(ToolTip));
        }

        public bool AnyLineProvisioned
        {
            get => _anyLineProvisioned;
            // The setters recompute selection on every assignment, even when the value does not
            // change.
            set
            {
                _anyLineProvisioned = value;
                UpdateIsSelectable();
            }
        }

        public bool PreferredLineProvisioned
        {
            get => _preferredLineProvisioned;
            set
            {
                _preferredLineProvisioned = value;
                UpdateIsSelectable();
            }
        }

        public string? ToolTip
        {
            get
            {
                // The missing-extension message is checked first, so it wins when both flags are
                // false. Null means no tooltip is shown.
                if (!_anyLineProvisioned)
                    return "To provision a Speed Dial, an Extension must be provisioned first";

                if (!_preferredLineProvisioned)
                    return "To provision a Speed Dial, the preferred line, " + PreferredLine + ", must be provisioned first.";

                return null;
            }
        }

        public override void OnSelected(BoardButton? button, ICallButton? previousSelectedItem)
        {
            if (button == null)
                return;

            AttachedToButtons.Add(button);

            UpdateIsSelectable();
            // A KPI entry is logged on every non-null attach.
            _logService.Kpi("User provisioned CDT speed dial to button board");
        }

        public override void OnUnselected(BoardButton? button)
        {
            if (button == null)
                return;

            AttachedToButtons.Remove(button);

            UpdateIsSelectable();
        }

        public override bool IsPinable => false;
    }
}
