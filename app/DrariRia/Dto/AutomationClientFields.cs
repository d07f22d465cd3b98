// Stands in for two fields that the automation library (026 TraderLayout, TraderContact) reads on
// these messages and that the program's page and contact schemas do not hold: the user whose page
// layout it is, and the user name of a contact's owner. No wire number is known for either, so they
// are kept on the client's side only and never sent or parsed.
namespace DrariRia.Dto
{
    public sealed partial class UserPages
    {
        public int UserId { get; set; }
    }

    public sealed partial class Contact
    {
        public string UserName { get; set; }
    }
}
