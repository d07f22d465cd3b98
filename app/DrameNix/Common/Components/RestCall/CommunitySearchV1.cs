// Stands in for CommunitySearchV1, which no part holds: the name of the user's API list entry
// whose URL RestCallBase takes for the community search, as its comment names it.
namespace DrameNix.Common.Components.RestCall
{
    public static class CommunitySearchV1
    {
        public const string Name = "CommunitySearchV1";
    }
}
