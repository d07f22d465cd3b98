/*
 * Pairs one source entry, the Context, with a Selected flag, and reports each real change of that
 * flag to the owning MultiSelectComboBox, which updates its SelectedItems list and AllSelected.
 */
namespace DrameNix.Common.Controls.MultiSelectComboBox
{
    public class MultiSelectComboBoxItem : Prism.Mvvm.BindableBase
    {
        private readonly MultiSelectComboBox _multiSelectComboBox;

        private bool _selected;
        private object _context;

        public MultiSelectComboBoxItem(MultiSelectComboBox multiSelectComboBox, object context)
        {
            Context = context;
            _multiSelectComboBox = multiSelectComboBox;
        }

        public bool Selected
        { get { return _selected; }
            set
            {
                // SetProperty returns false for an unchanged value, so repeated writes neither
                // notify nor call the owner.
                if (SetProperty(ref _selected, value))
                {
                    _multiSelectComboBox.UpdateSelectedItem(Context, value);
                }
            }
        }

        public object Context
        {
            get => _context;
            set => SetProperty(ref _context, value);
        }
    }
}
