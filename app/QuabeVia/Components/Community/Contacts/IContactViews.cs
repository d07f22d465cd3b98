// Stands in for the contact views' interfaces, which no part holds: the services under which the
// community module registers the views, and which the contact steps and the shared contacts name as
// the views they show.
namespace QuabeVia.Components.Community.Contacts
{
    public interface IShareContact
    {
    }

    public interface IAddOrEditContact
    {
    }

    public interface IContactDetailFlyOutView
    {
    }
}
