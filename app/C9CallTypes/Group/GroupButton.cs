/*
 * Adapts a ButtonArr into a bindable autocomplete entry that reads its reference number, label and
 * id live from the wrapped object while keeping its own visibility and selectability state.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Contracts;
using Prism.Mvvm;

namespace C9CallTypes.Group
{
    public class GroupButton : BindableBase, IAutoCompletable, IMultiAutoCompletable
    {
        private ButtonArr _buttonArr;

        private bool _isSelectable;

        /// <summary>
        /// Buttons start visible but not selectable.
        /// </summary>
        private bool _isVisible = true;

        public GroupButton(ButtonArr buttonArr)
        {
            _buttonArr = buttonArr;
        }
        
        public string C9RefNum => _buttonArr.C9RefNum;

        /// <summary>
        /// The empty setter discards assignments, so Name always mirrors the button label.
        /// </summary>
        public string Name { get => _buttonArr.ButtonLabel; set { } }

        public bool IsVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }

        public bool IsSelectable
        {
            get => _isSelectable;
            set => SetProperty(ref _isSelectable, value);
        }
        
        public int Id => _buttonArr.Id;
        
        public string[] MultiSearch { get; }
    }
}
