/*
 * Bindable model of one broadcast group: a numeric id, a name, ten button slots that hold
 * references as strings, and a TotalCount set from outside. Every property except Id raises change
 * notifications through SetProperty. The settings view model listens to these notifications to
 * recount the group and to track dirtiness. ClearOutSelectionCommand empties a single slot chosen
 * by its number.
 */
namespace C9CallTypes.Group.Wpf.Settings
{
    using System.Reflection;
    using System.Windows.Input;
    using Prism.Commands;
    using Prism.Mvvm;

    public class Grp : BindableBase
    {
        /// <summary>
        /// Plain property without change notification. It identifies the group when the settings
        /// are written back to the cache.
        /// </summary>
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
            // Created once per instance and bound by the view to clear a slot.
            this.ClearOutSelectionCommand = new DelegateCommand<object>(this.OnClearSelectionExecuted);
        }

        /// <summary>
        /// Builds the property name from the command parameter, so a parameter of 3 or "3" sets
        /// Button3 to an empty string. A parameter that names no property, such as 11, does
        /// nothing. The write goes through the property setter, so it raises the same change
        /// notification as an edit.
        /// </summary>
        private void OnClearSelectionExecuted(object obj)
        {
            var propName = "Button" + obj;
            var prop = this.GetType().GetProperty(propName);
            prop?.SetValue(this, string.Empty);
        }

        public string Name
        {
            get
            {
                return this._name;
            }

            set
            {
                this.SetProperty(ref this._name, value);
            }
        }

        public string Button1
        {
            get
            {
                return this._button1;
            }

            set
            {
                this.SetProperty(ref this._button1, value);
            }
        }

        public string Button2
        {
            get
            {
                return this._button2;
            }

            set
            {
                this.SetProperty(ref this._button2, value);
            }
        }

        public string Button3
        {
            get
            {
                return this._button3;
            }

            set
            {
                this.SetProperty(ref this._button3, value);
            }
        }

        public string Button4
        {
            get
            {
                return this._button4;
            }

            set
            {
                this.SetProperty(ref this._button4, value);
            }
        }

        public string Button5
        {
            get
            {
                return this._button5;
            }

            set
            {
                this.SetProperty(ref this._button5, value);
            }
        }

        public string Button6
        {
            get
            {
                return this._button6;
            }

            set
            {
                this.SetProperty(ref this._button6, value);
            }
        }
        
        public string Button7
        {
            get
            {
                return this._button7;
            }

            set
            {
                this.SetProperty(ref this._button7, value);
            }
        }

        public string Button8
        {
            get
            {
                return this._button8;
            }

            set
            {
                this.SetProperty(ref this._button8, value);
            }
        }

        public string Button9
        {
            get
            {
                return this._button9;
            }

            set
            {
                this.SetProperty(ref this._button9, value);
            }
        }

        public string Button10
        {
            get
            {
                return this._button10;
            }

            set
            {
                this.SetProperty(ref this._button10, value);
            }
        }
        

        /// <summary>
        /// Stored and announced only. It is not derived from the slots here; the settings view
        /// model computes it from cached session counts.
        /// </summary>
        public int TotalCount
        {
            get
            {
                return this._totalCount;
            }

            set
            {
                this.SetProperty(ref this._totalCount, value);
            }
        }

        public ICommand ClearOutSelectionCommand { get; }
    }
}
