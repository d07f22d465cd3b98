/*
 * Declares one selectable, filterable invite item with an id, a priority, a display name and a
 * Count method, and it raises property change notifications.
 */
using System.ComponentModel;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public interface IIntercomInviteItem : INotifyPropertyChanged
    {
        int Id { get; }

        int Priority { get; }

        bool IsEnabled { get; set; }

        string DisplayName { get; }

        /// <summary>
        /// A method rather than a property, so the count may be computed on each call.
        /// </summary>
        int Count();

        bool IsFiltered { get; set; }
    }
}
