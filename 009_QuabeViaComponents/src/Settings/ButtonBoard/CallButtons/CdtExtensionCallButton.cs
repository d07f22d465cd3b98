/*
 * A CDT extension that can sit on up to a fixed number of board keys. Each key it is added to or
 * removed from updates its displayed name and its selectability, and each add logs a KPI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    public class CdtExtensionCallButton : CallButtonBase
    {
        private readonly int _numberOfAppearances;

        public CdtExtensionCallButton(ILogService logService, string key, string name, int numberOfAppearances, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both)
            : base(logService, key, name, CallButtonTypes.Extension, mode)
        {
            _numberOfAppearances = numberOfAppearances;
        }

        /// <summary>
        /// The bare extension name, without the remaining-count suffix that Name adds.
        /// </summary>
        public string ExtensionName => base.Name;

        public override string Name
        {
            get
            {
                // Example: with 3 appearances and 1 attached key, Name reads "Ext (2 remaining)".
                var remaining = _numberOfAppearances - AttachedToButtons.Count;
                return base.Name + $@" ({remaining} remaining)";
            }

            set => base.Name = value;
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            if (button != null)
            {
                AttachedToButtons.Add(button);
                // Raised by hand because Name is computed from AttachedToButtons and has no
                // backing field to signal the change.
                RaisePropertyChanged(nameof(Name));
                // The extension stays selectable until the attached count reaches the appearance
                // limit.
                IsSelectable = AttachedToButtons.Count < _numberOfAppearances;

                _logService.Kpi("User provisioned CDT extension to button board");
            }
        }

        public override void OnUnselected(BoardButton button)
        {
            if (button != null)
            {
                AttachedToButtons.Remove(button);
                RaisePropertyChanged(nameof(Name));
                IsSelectable = AttachedToButtons.Count < _numberOfAppearances;
            }
        }

        public override bool IsPinable => false;
    }
}
