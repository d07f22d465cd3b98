/*
 * Same step as contact creation, under a separate type for the edit flow.
 */
namespace QuabeVia.Components.Community.Contacts
{
    public class EditContactChainable : CreateContactChainable
    {
    }
}
