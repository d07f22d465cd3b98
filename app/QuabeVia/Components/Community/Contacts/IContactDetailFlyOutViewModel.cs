/*
 * Community fly-out view model for one contact. Input arrives through
 * ICommunityFlyOutViewModel.Load; it then exposes the wrapped contact, its display name, and
 * delete, edit and share commands.
 */
namespace QuabeVia.Components.Community.Contacts
{
    using System.Windows.Input;

    using QuabeVia.Components.Community.FlyOut;

    using DrameNix.Common;

    public interface IContactDetailFlyOutViewModel : ICommunityFlyOutViewModel
    {
        IApplicationSizeService ApplicationSizeService { get; }

        ContactInfoWrapper Contact { get; }

        string DisplayName { get; }

        ICommand DeleteContactCommand { get; }

        ICommand EditContactCommand { get; }

        ICommand ShareContactCommand { get; }
    }
}
