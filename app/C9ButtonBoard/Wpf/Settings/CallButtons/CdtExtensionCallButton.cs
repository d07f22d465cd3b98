/*
 * Extension call button for CDT that may appear on a fixed number of board buttons. Each attach or
 * detach updates AttachedToButtons and refreshes Name. The button is selectable only while the
 * count of attached buttons is below numberOfAppearances.
 */
using System;
using C9Logging.Contracts;
using DrameNix.Common;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public class CdtExtensionCallButton : CallButtonBase
    {
        private readonly int _numberOfAppearances;

        public CdtExtensionCallButton(ILogService logService, string key, string? name, int numberOfAppearances, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both)
            : base(logService, key, name, CallButtonType.Extension, mode)
        {
            _numberOfAppearances = numberOfAppearances;
        }

        public string ExtensionName => base.Name;

        public override string Name
        {
            get
            {
                // With 3 appearances and one attached button, base name Ext reads "Ext (2
                // remaining)". ExtensionName returns the bare name.
                int remaining = _numberOfAppearances - AttachedToButtons.Count;
                return base.Name + $" ({remaining} remaining)";
            }
            set => base.Name = value;
        }

        public override void OnSelected(BoardButton? button, ICallButton? previousSelectedItem)
        {
            if (button == null)
                return;

            AttachedToButtons.Add(button);

            // Name is computed from the attachment count, so its change notification is raised by
            // hand.
            RaisePropertyChanged(nameof(Name));

            IsSelectable = AttachedToButtons.Count < _numberOfAppearances;
            _logService.Kpi("User provisioned CDT extension to button board");
        }

        public override void OnUnselected(BoardButton? button)
        {
            if (button == null)
                return;

            AttachedToButtons.Remove(button);

            RaisePropertyChanged(nameof(Name));

            IsSelectable = AttachedToButtons.Count < _numberOfAppearances;
        }

        public override bool IsPinable => false;
    }
}
