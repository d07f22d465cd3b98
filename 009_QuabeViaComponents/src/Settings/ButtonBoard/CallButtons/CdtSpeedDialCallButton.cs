/*
 * A CDT speed dial that becomes selectable only when an extension is provisioned, its preferred
 * line is provisioned and it sits on no key yet. ToolTip gives the first unmet provisioning
 * reason. Every flag change and every add or remove re-evaluates selectability and refreshes
 * ToolTip.
 */
using System.Collections.Generic;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    public class CdtSpeedDialCallButton : CallButtonBase
    {
        private bool _anyLineProvisioned;
        private bool _preferredLineProvisioned;

        public CdtSpeedDialCallButton(ILogService logService, string key, string name, string preferredLine, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both) 
            : base(logService, key, name, CallButtonTypes.SpeedDial, mode)
        {
            PreferredLine = preferredLine;
            _anyLineProvisioned = false;
            _preferredLineProvisioned = false;
            // Starts unselectable until both provisioning flags are set true.
            IsSelectable = false;
        }
        
        public string PreferredLine { get; }

        private void UpdateIsSelectable()
        {
            // The rule needs all three conditions, so a speed dial fills at most one key at a
            // time.
            IsSelectable = AttachedToButtons.Count == 0 && _anyLineProvisioned && _preferredLineProvisioned;
            // ToolTip is computed from the flags, so it has to be raised here for the UI to
            // refresh.
            RaisePropertyChanged(nameof(ToolTip));
        }
        
        public bool AnyLineProvisioned
        {
            get => _anyLineProvisioned;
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

        public string ToolTip
        {
            get
            {
                // The missing-extension message takes precedence. Null means both flags are set,
                // even while the speed dial is attached to a key.
                if (_anyLineProvisioned == false)
                    return "To provision a Speed Dial, an Extension must be provisioned first";
                if (_preferredLineProvisioned == false)
                    return $"To provision a Speed Dial, the preferred line, {PreferredLine}, must be provisioned first.";

                return null;
            }
        }
        
        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
                AttachedToButtons.Add(button);
                UpdateIsSelectable();

                _logService.Kpi("User provisioned CDT speed dial to button board");
            }
        }

        public override void OnUnselected(BoardButton button)
        {
            if (button != null)
            {
                AttachedToButtons.Remove(button);
                UpdateIsSelectable();
            }
        }

        public override bool IsPinable => false;
    }
}
