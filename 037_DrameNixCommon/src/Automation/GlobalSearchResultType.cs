/*
 * Search result kinds numbered implicitly 0 to 7 in declared order, with Header as 0.
 */
namespace DrameNix.Common.Automation
{
    public enum GlobalSearchResultType
    {
        Header,

        Banner,

        Recent,

        Button,

        Contact,

        DynamicIcm,

        CommunityUser,

        CommunityGroup
    }
}
