/*
 * Holds one group's editable state: a numeric id, a name, ten button reference strings and a
 * computed TotalCount. Every setter goes through BindableBase.SetProperty, which raises
 * PropertyChanged only when the value actually changes. GroupsViewModel's listeners depend on
 * those notifications to refresh selectability, counts and the dirty flag.
 */
using System.Reflection;
using DrameNix.Common.Components.Core;
using Prism.Commands;
using Prism.Mvvm;
using System.Windows.Input;

namespace QuabeVia.Components.Settings.Groups
{
    public class Grp : BindableBase
    {
        public int Id { get; set; }
        private string _button1;
        private string _button2;
        private string _button3;
        private string _button4;
        private string _button5;
        private string _button6;
        private string _name;
        private int _totalCount;
        private string _button7;
        private string _button8;
        private string _button9;
        private string _button10;

        public Grp()
        {
            ClearOutSelectionCommand = new DelegateCommand<object>(OnClearSelectionExecuted);
        }

        /// <summary>
        /// Clears the slot named by the command parameter: its string form is appended to "Button",
        /// so parameter 3 empties Button3. The setter runs through reflection, so the usual change
        /// notification still fires; a parameter naming no property, such as 11 or null, does
        /// nothing.
        /// </summary>
        private void OnClearSelectionExecuted(object obj)
        {
            var propName = $"Button{obj}";
            var prop = GetType().GetProperty(propName);
            if(prop != null)
                prop.SetValue(this, string.Empty);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Button1
        {
            get => _button1;
            set => SetProperty(ref _button1, value);
        }

        public string Button2
        {
            get => _button2;
            set => SetProperty(ref _button2, value);
        }

        public string Button3
        {
            get => _button3;
            set => SetProperty(ref _button3, value);
        }

        public string Button4
        {
            get => _button4;
            set => SetProperty(ref _button4, value);
        }

        public string Button5
        {
            get => _button5;
            set => SetProperty(ref _button5, value);
        }
        
        public string Button6
        {
            get => _button6;
            set => SetProperty(ref _button6, value);
        }

        public string Button7
        {
            get => _button7;
            set => SetProperty(ref _button7, value);
        }

        public string Button8
        {
            get => _button8;
            set => SetProperty(ref _button8, value);
        }

        public string Button9
        {
            get => _button9;
            set => SetProperty(ref _button9, value);
        }

        public string Button10
        {
            get => _button10;
            set => SetProperty(ref _button10, value);
        }

        /// <summary>
        /// Set by GroupsViewModel.OnButtonChange, not by the user, and not among the properties its
        /// listeners watch.
        /// </summary>
        public int TotalCount
        {
            get => _totalCount;
            set => SetProperty(ref _totalCount, value);
        }

        public ICommand ClearOutSelectionCommand { get; }
    }
}
