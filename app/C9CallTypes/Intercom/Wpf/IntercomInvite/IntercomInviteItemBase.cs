/*
 * Common base for rows in the intercom invite list: Id and Priority are fixed at construction,
 * IsEnabled and IsFiltered are bindable flags, and subclasses supply DisplayName and a Count of
 * what they contribute to the selection.
 */
using Prism.Mvvm;

namespace C9CallTypes.Intercom.Wpf.IntercomInvite;

public abstract class IntercomInviteItemBase: BindableBase, IIntercomInviteItem
{
    private bool _isFiltered;
    private bool _isEnabled;
    public abstract string DisplayName { get; }
    public abstract int Count();

    public IntercomInviteItemBase(int id, int priority)
    {
        Id = id;
        Priority = priority;
    }

    public int Priority { get; }

    public bool IsEnabled
    {
        get => _isEnabled;
        set => SetProperty(ref _isEnabled, value);
    }

    public bool IsFiltered
    {
        get => _isFiltered;
        set => SetProperty(ref _isFiltered, value);
    }
    public int Id { get; }
}
