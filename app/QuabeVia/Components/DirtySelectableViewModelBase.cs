/*
 * Combines the dirty and save tracking of SavableViewModelBase with selection state. Selected
 * turns true when the view loads and false when it unloads. Busy, Enabled and Visible return fixed
 * values, and their setters do nothing.
 */
namespace QuabeVia.Components
{
    public class DirtySelectableViewModelBase : SavableViewModelBase, ISelectableViewModel
    {
        public string BusyText { get; set; } = string.Empty;

        public bool IsBusy
        {
            get { return false; }
            set { }
        }

        public virtual bool Enabled
        {
            get { return true; }
            set { }
        }

        public virtual bool Visible
        {
            get { return true; }
            set { }
        }

        private bool _selected;

        public bool Selected
        {
            get { return _selected; }
            set
            {
                SetProperty(ref _selected, value, "Selected");
            }
        }

        public virtual void OnLoaded()
        {
            Selected = true;
        }

        /// <summary>
        /// Clears selection and returns true; derived classes can override this to return something
        /// else.
        /// </summary>
        public virtual bool OnUnloaded()
        {
            Selected = false;
            return true;
        }
    }
}
