/*
 * Four settable strings: FirstName, LastName, Name and Username.
 */
namespace DrameNix.Common.Models.Groups
{
    public interface IBtnInfo
    {
        string FirstName { get; set; }
        string LastName { get; set; }
        string Name { get; set; }
        string Username { get; set; }
    }
}
