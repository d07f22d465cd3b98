/*
 * Base view model with busy and selection state for Prism bindings. It starts busy with a loading
 * text, Selected follows the load and unload lifecycle, and Enabled and Visible stay true unless
 * overridden.
 */
using Prism.Mvvm;

namespace QuabeVia.Components
{
    public class SelectableViewModelBase : BindableBase, ISelectableViewModel
    {
        /// <summary>
        /// Starts as true, so a new view model reports busy until something sets it false.
        /// </summary>
        private bool _isBusy = true;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            set
            {
                if (SetProperty(ref _isBusy, value, "IsBusy"))
                {
                    // When busy ends, the text goes back to the default, so the next busy period
                    // starts with "Loading..." rather than any custom text set earlier.
                    if (!value)
                    {
                        BusyText = "Loading...";
                    }
                }
            }
        }

        private string _busyText = "Loading...";

        public string BusyText
        {
            get
            {
                return _busyText;
            }
            set
            {
                SetProperty(ref _busyText, value, "BusyText");
            }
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

        public virtual bool OnUnloaded()
        {
            Selected = false;
             return true;
        }
    }
}
