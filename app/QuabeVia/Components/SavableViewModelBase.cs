/*
 * Holds save-related state for a Prism bindable view model: a save status, whether saving is
 * allowed, and a dirty flag that raises IsDirtyChanged only when its value actually changes.
 */
using DrameNix.Common.Controls.Notification;
using Prism.Mvvm;
using System;

namespace QuabeVia.Components
{
    public class SavableViewModelBase : BindableBase, ISavableViewModelBase
    {
        private bool _isDirty;
        private SaveStatus _saved;
        private bool _allowSaving;

        public event EventHandler IsDirtyChanged;

        public SavableViewModelBase()
        {
            _saved = SaveStatus.None;
            _allowSaving = true;
        }
        public bool SuppressDirtyEvent { get; set; }

        public SaveStatus Saved
        {
            get { return _saved; }
            set
            {
                SetProperty(ref _saved, value, "Saved");
            }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                // While SuppressDirtyEvent is true, writes are dropped entirely, so the flag keeps
                // its old value and no event fires.
                if (SuppressDirtyEvent)
                    return;

                // SetProperty returns true only when the value differs, so setting the same value
                // twice raises the event once.
                if (SetProperty(ref _isDirty, value, "IsDirty"))
                {
                    if (IsDirtyChanged != null)
                        IsDirtyChanged(this, null);
                }
            }
        }

        public bool AllowSaving
        {
            get { return _allowSaving; }
            set
            {
                SetProperty(ref _allowSaving, value, "AllowSaving");
            }
        }
    }
}
