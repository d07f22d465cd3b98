/*
 * Observable list of contact search modes, which raises change notifications for binding, plus the
 * selected one.
 */
using System.Collections.ObjectModel;

namespace DrameNix.Common.CallWell
{
    public interface IContactSearchModeDescription
    {
        ObservableCollection<ContactSearchModeDescription> Modes { get; }
        ContactSearchModeDescription SelectedMode { get; set; }
    }
}
