/*
 * Carries a visible user's id and names and converts them to a new SharedContactUser, whose
 * Username, City and Country stay empty.
 */
namespace DrameNix.Common.Community
{
    public record VisibleUser
    {
        public long Id { get; set; }

        public string FirstName { get; set; } = string.Empty;

        public string LastName { get; set; } = string.Empty;

        public SharedContactUser AsSharedContactUser()
            => new()
            {
                Id = Id, 
                FirstName = FirstName, 
                LastName = LastName
            };

        public static SharedContactUser AsSharedContactUser(VisibleUser user)
            => user.AsSharedContactUser();
    }
}
