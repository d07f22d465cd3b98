/*
 * Base for the button settings editors: subclasses supply Save and RevertLabel and set CanSave,
 * whose changes raise a property notification; closing is allowed unless overridden.
 */
using Prism.Mvvm;
using System.Threading.Tasks;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    public abstract class Settings : BindableBase, ISettings
    {
        private bool _canSave;

        public abstract Task Save();
        public abstract void RevertLabel();

        public bool CanSave
        {
            get => _canSave;
            set => SetProperty(ref _canSave, value);
        }

        public virtual bool CanClose => true;
    }
}
