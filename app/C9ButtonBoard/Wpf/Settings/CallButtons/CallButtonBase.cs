/*
 * Common base for every call button that can be placed on a board button. The constructor stores
 * the key, name, type and click mode. It starts the button selectable with an empty
 * AttachedToButtons list and fills the two display lines from ButtonBox.GetButton for the name.
 * Subclasses decide in OnSelected and OnUnselected whether to track attachments and when
 * IsSelectable changes. ToConfig reads Key and CallButtonType when saving.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using C9ButtonBoard.Contracts.USB;
using C9Logging.Contracts;
using DrameNix.Common;
using DrameNix.Contracts;
using Prism.Mvvm;

namespace C9ButtonBoard.Wpf.Settings.CallButtons
{
    public abstract class CallButtonBase : BindableBase, ICallButton, INotifyPropertyChanged
    {
        protected ILogService _logService;
        private bool _isSelectable;
        private string _displayTextLine1;
        private string _displayTextLine2;
        private string _name;

        public abstract void OnSelected(BoardButton button, ICallButton previousSelectedItem);

        public abstract void OnUnselected(BoardButton button);

        public abstract bool IsPinable { get; }

        protected CallButtonBase(ILogService logService, string key, string? name, CallButtonType callButtonType, ButtonBoardButtonClickMode mode = ButtonBoardButtonClickMode.Both)
        {
            _logService = logService;
            this.Name = name;
            this.Key = key;
            this.Mode = mode;
            this.AttachedToButtons = new List<BoardButton>();
            this.IsSelectable = true;
            this.CallButtonType = callButtonType;

            // Display text is derived once, from the name passed to the constructor. The packet's
            // second and third text lines become the first and second display lines, and later
            // Name changes leave them as they were.
            clo_packet_button_box_t temp = ButtonBox.GetButton(name, 0, _logService);
            DisplayTextLine1 = temp.line2_text;
            DisplayTextLine2 = temp.line3_text;
        }

        public virtual string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string DisplayTextLine1
        {
            get => _displayTextLine1;
            protected set => SetProperty(ref _displayTextLine1, value);
        }

        public string DisplayTextLine2
        {
            get => _displayTextLine2;
            protected set => SetProperty(ref _displayTextLine2, value);
        }

        public bool IsSelectable
        {
            get => _isSelectable;
            set => SetProperty(ref _isSelectable, value);
        }

        public ButtonBoardButtonClickMode Mode { get; }

        public string Key { get; }

        public CallButtonType CallButtonType { get; }

        public IList<BoardButton> AttachedToButtons { get; }

        /// <summary>
        /// Always true, and assigned values are discarded unless a subclass overrides the property.
        /// </summary>
        public virtual bool IsVisible
        {
            get => true;
            set { }
        }

        public string[] MultiSearch { get; }
    }
}
