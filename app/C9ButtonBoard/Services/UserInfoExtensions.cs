/*
 * Gives the button board page limit for a user: 200 when the login flags extended pages, otherwise
 * 25.
 */
using DrameNix.Common.Components.Gateway;

namespace C9ButtonBoard.Services
{
    public static class UserInfoExtensions
    {
        public static int MaxButtonBoardPages(this UserInfo info)
        {
            // A missing LoginInfo counts as not extended.
            var extendedBBPage = info.LoginInfo?.Extended200PageBB ?? false;

            return extendedBBPage ? 200 : 25;
        }
    }
}
