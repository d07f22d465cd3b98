/*
 * Wraps one ButtonArr entry as a pickable item for the group slots, reading its reference, label
 * and id straight from the entry and adding change-notifying flags for selectability and
 * visibility.
 */
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Controls.AutoComplete;
using Prism.Mvvm;

namespace QuabeVia.Components.Settings.Groups
{
    public class GroupButton : BindableBase, IAutoCompletable, IMultiAutoCompletable
    {
        private readonly ButtonArr _buttonArr;
        /// <summary>
        /// Stays false until GroupsViewModel.UpdateButtonList sets it.
        /// </summary>
        private bool _isSelectable;
        private bool _isVisible = true;

        public GroupButton(ButtonArr buttonArr)
        {
            _buttonArr = buttonArr;
        }

        public string C9RefNum => _buttonArr.C9RefNum;
        /// <summary>
        /// The setter discards values; the label always comes from the wrapped entry.
        /// </summary>
        public string Name { get { return _buttonArr.ButtonLabel; } set { } }
        public bool IsVisible
        {
            get => _isVisible; set => SetProperty(ref _isVisible, value);
        }

        public bool IsSelectable
        {
            get => _isSelectable;
            set => SetProperty(ref _isSelectable, value);
        }

        public int Id => _buttonArr.Id;

        public string[] MultiSearch { get; }
    }
}
