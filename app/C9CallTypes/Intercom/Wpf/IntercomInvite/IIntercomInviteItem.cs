/*
 * Contract for an intercom invite entry: display text, priority, enabled and filtered flags, and a
 * count.
 */
using System.ComponentModel;

namespace C9CallTypes.Intercom.Wpf.IntercomInvite
{
    public interface IIntercomInviteItem : INotifyPropertyChanged
    {
        int Id { get; }
        int Priority { get; }
        bool IsEnabled { get; set; }
        string DisplayName { get; }
        int Count();
        bool IsFiltered { get; set; }
    }
}
