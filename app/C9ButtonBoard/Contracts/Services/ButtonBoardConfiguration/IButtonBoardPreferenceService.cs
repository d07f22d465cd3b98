/*
 * Declares get, post and put calls for the ButtonBoard preference, each returning a StatusResponse
 * that wraps a ButtonBoard. GetAsync takes no user name.
 */
using System.Threading;
using System.Threading.Tasks;
using DrariRia.Dto;
using DrameNix.Common.Models;

namespace C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration
{
    public interface IButtonBoardPreferenceService
    {
        Task<StatusResponse<ButtonBoard>> GetAsync(CancellationTokenSource cancellationTokenSource);
        Task<StatusResponse<ButtonBoard>> PostAsync(ButtonBoard data);
        Task<StatusResponse<ButtonBoard>> PutAsync(ButtonBoard data);
    }
}
