/*
 * Defines a contact's email, work and mobile strings, plus the duplication contract that produces
 * a Contact.
 */
namespace C9Automation.BackEnd
{
  using global::C9Automation.BackEndApis.ManagementApi.Domain.User;

  using global::C9Automation.Tools;

  public interface IContact : IDuplicatable<Contact>
  {
    string Email { get; set; }

    string Work { get; set; }

    string Mobile { get; set; }
  }
}
