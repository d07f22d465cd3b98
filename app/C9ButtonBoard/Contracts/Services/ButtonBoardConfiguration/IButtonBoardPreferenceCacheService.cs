/*
 * Declares a cache for a user's button-board preference. GetAsync loads it for a user name,
 * ButtonBoard holds the current copy, SaveAsync stores it, and ButtonBoardPreferenceSaved notifies
 * listeners.
 */
using System.Threading;
using System.Threading.Tasks;
using DrariRia.Dto;
using DrameNix.Common.Models;

namespace C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration
{
    public interface IButtonBoardPreferenceCacheService
    {
        /// <summary>
        /// Takes the CancellationTokenSource itself rather than a token.
        /// </summary>
        Task<StatusResponse<ButtonBoard>> GetAsync(string userName, CancellationTokenSource cancellationTokenSource);
        Task<StatusResponse<ButtonBoard>> SaveAsync();
        ButtonBoard ButtonBoard { get; }
        event System.Action ButtonBoardPreferenceSaved;
        void Log();
        void RevertButtonBoard(ButtonBoard buttonBoard);
        void InitData(ButtonBoard data);
        void InvokeButtonBoardPreferenceSavedEvent();
    }
}
