/*
 * Abstract base for advanced button settings: a bindable CanSave flag, closable by default, with
 * saving and label reverting left to subclasses.
 */
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Mvvm;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
    public abstract class Settings : BindableBase, ISettings
    {
        public const string SettingsKey = "settings";

        private bool _canSave;

        public bool CanSave
        {
            get { return _canSave; }
            set { SetProperty(ref _canSave, value); }
        }

        public virtual bool CanClose => true;

        /// <summary>
        /// A new command is built on each read; it calls RevertLabel when its parameter is false or
        /// null and does nothing for true.
        /// </summary>
        public DelegateCommand<bool?> RevertLabelCommand => new DelegateCommand<bool?>((enabled) =>
        {
            if (enabled != true)
            {
                RevertLabel();
            }
        });

        public abstract Task Save();

        public abstract void RevertLabel();
    }
}
