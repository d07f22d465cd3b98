/*
 * Page-navigation key numbered by Number, where page 1 reads "GO HOME" and others "GOTO PAGE-n".
 * Setting CustomLabel rebuilds Name and loads two display text lines from ButtonBox for either the
 * custom or the default label. Selecting or unselecting only toggles selectability, without
 * recording keys.
 */
using DrameNix.Contracts;
using C9ButtonBoard.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    public class GoToPageCallButton : CallButtonBase
    {
        public int Number { get; }

        private bool _isVisible;
        private string _name;
        
        public GoToPageCallButton(ILogService logService, int number, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Mometary) 
            : base(logService, $"GOTO PAGE-{number}", number == 1 ? "GO HOME" : $"GOTO PAGE-{number}", CallButtonTypes.GoToPage, mode)
        {
            Number = number;
            // Kept so that clearing CustomLabel can restore the original text.
            _defaultLabel = number == 1 ? "GO HOME" : $"GOTO PAGE-{number}";
        }

        private string _defaultLabel;
        private string _customLabel;

        public string CustomLabel
        {
            get => _customLabel;
            set 
            {
                _customLabel = value;
                if (!string.IsNullOrEmpty(value))
                {
                    // Example: page 3 with label "Sales" yields Name "GOTO PAGE-3|Sales", while
                    // the display lines come from the label alone.
                    Name = _defaultLabel + '|' + value;
                    clo_packet_button_box_t button = ButtonBox.GetButton(value, 0, _logService);
                    // The display lines take the returned packet's line2_text and line3_text.
                    DisplayTextLine1 = button.line2_text;
                    DisplayTextLine2 = button.line3_text;
                }
                else
                { 
                    Name = _defaultLabel;
                    clo_packet_button_box_t button = ButtonBox.GetButton(_defaultLabel, 0, _logService);
                    DisplayTextLine1 = button.line2_text;
                    DisplayTextLine2 = button.line3_text;
                }
            }
        }

        /// <summary>
        /// Backed by its own field so that SetProperty raises change notification whenever
        /// CustomLabel rewrites it.
        /// </summary>
        public override string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public override void OnSelected(BoardButton button, ICallButton previousSelectedItem)
        {
            IsSelectable = false;
        }

        public override void OnUnselected(BoardButton button)
        {
            IsSelectable = true;
        }

        public override bool IsPinable => false;

        public override bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }
    }
}
