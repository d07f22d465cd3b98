/*
 * A pending dial pad item with a firm id that asynchronously builds a ButtonArr for a user and
 * page.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Contracts.Pagination;
using System.Threading.Tasks;

namespace DrameNix.Common.DialPadState
{
    public interface IPendingButton : IDialPadItem
    {
        Task<ButtonArr> MakeButton(UserInfo userInfo, IPage page);
        int FeFirmId { get; }
    }
}
