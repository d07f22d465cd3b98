/*
 * Models a page-navigation entry for the button board settings. The constructor builds a key from
 * the page number and picks a default label, with page 1 labelled as home. CustomLabel then
 * rewrites Name and both display lines from whichever label applies. Selecting the entry makes it
 * unselectable and unselecting it makes it selectable again, and it cannot be pinned.
 */
using C9ButtonBoard.Contracts.USB;
using C9Logging.Contracts;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public class GoToPageCallButton : CallButtonBase
    {
        private bool _isVisible;
        private string _name;

        /// <summary>
        /// Holds the label used when no custom label is set; it follows the same rule as the name
        /// passed to the base constructor, so page 1 gets GoHome and every other page gets GotoPage
        /// plus its number.
        /// </summary>
        private string _defaultLabel;
        private string _customLabel;

        public int Number { get; }

        public GoToPageCallButton(ILogService logService, int number, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Mometary)
            :base(logService,
                 $"{ConstantNames.GotoPage}-{number}",
                      number != 1? $"{ConstantNames.GotoPage}-{number}" : $"{ConstantNames.GoHome}", 
                 DrameNix.Common.CallButtonType.GoToPage, 
                 mode)
        {
            Number = number;
            _defaultLabel = number != 1 ? $"{ConstantNames.GotoPage}-{number}" : ConstantNames.GoHome; 
        }

        public string CustomLabel
        {
            get => _customLabel;
            set
            {
                _customLabel = value;

                // A null or empty value resets Name and the display lines to the default label,
                // while _customLabel still stores the raw value.
                if (string.IsNullOrEmpty(value))
                {
                    Name = _defaultLabel;
                    var button = ButtonBox.GetButton(_defaultLabel, 0, _logService);
                    DisplayTextLine1 = button.line2_text;
                    DisplayTextLine2 = button.line3_text;
                }
                else
                {
                    // Name keeps the default label as a prefix and adds the custom text after a
                    // bar; for page 4 and value Desk it becomes the page-4 default label followed
                    // by |Desk.
                    Name = $"{_defaultLabel}|{value}";
                    var button = ButtonBox.GetButton(value, 0, _logService);
                    DisplayTextLine1 = button.line2_text;
                    DisplayTextLine2 = button.line3_text;
                }
            }
        }

        public override string Name {
            get => _name;
            set { SetProperty(ref _name, value); }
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

        public override bool IsVisible { 
            get => _isVisible;   
            set { SetProperty(ref _isVisible, value); }
        }
    }
}
