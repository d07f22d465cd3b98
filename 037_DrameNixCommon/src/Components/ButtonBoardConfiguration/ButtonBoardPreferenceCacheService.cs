/*
 * Keeps one in-memory button board for the signed-in user and moves it to and from the server
 * through IButtonBoardPreferenceService. GetAsync only fetches the board and logs the outcome; it
 * never touches ButtonBoard. InitData fills ButtonBoard, either from a given board or from a fresh
 * default when given null, and then sets IsLoaded. SaveAsync writes ButtonBoard back with PUT or
 * POST, reloads the cache from the server's reply and raises ButtonBoardPreferenceSaved.
 * ButtonBoard is the state every later method reads, so InitData must run before SaveAsync.
 */
using DrariRia.Dto;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.ButtonBoardConfiguration
{
    public class ButtonBoardPreferenceCacheService : IButtonBoardPreferenceCacheService
    {
        private readonly ILogService _logService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IButtonBoardPreferenceService _buttonBoardPreferenceService;

        public ButtonBoardPreferenceCacheService(ILogService logService, IUserInfoCacheService userInfoCacheService, IButtonBoardPreferenceService buttonBoardPreferenceService)
        {
            _logService = logService;
            _userInfoCacheService = userInfoCacheService;
            _buttonBoardPreferenceService = buttonBoardPreferenceService;
        }

        public event Action ButtonBoardPreferenceSaved;
        public bool IsLoaded { get; private set; }
        public ButtonBoard ButtonBoard { get; private set; }

        public async Task<StatusResponse<ButtonBoard>> GetAsync(string userName, CancellationTokenSource cancellationTokenSource)
        {
            var buttonBoardResult = await _buttonBoardPreferenceService.GetAsync(cancellationTokenSource);
            // Cleared after the fetch and not set again here: only Initialize sets IsLoaded back
            // to true, so the cache counts as not loaded until InitData runs.
            IsLoaded = false;
            // 404 is logged at info level like a success; every other non-200 status goes to the
            // error log with its StatusMsg.
            if (buttonBoardResult.Status == 200)
            {
                _logService.Info($"ButtonBoard download task for user {userName} completed.");
            }
            else if (buttonBoardResult.Status == 404)
            {
                _logService.Info($"ButtonBoard not found for user {userName}");
            }
            else
            {
                _logService.Error($"ButtonBoard download task for user {userName} error with exceptions {buttonBoardResult.StatusMsg}");
            }

            return buttonBoardResult;
        }

        public void InitData(ButtonBoard data)
        {
            IsLoaded = false;
            Initialize(data);
        }

        public async Task<StatusResponse<ButtonBoard>> SaveAsync()
        {
            StatusResponse<ButtonBoard> result;
            // A positive Id means the server already holds this board, so it is updated with PUT.
            // A board built by Initialize from null sets no Id and is created with POST.
            if (ButtonBoard.Id > 0)
            {
                result = await _buttonBoardPreferenceService.PutAsync(ButtonBoard);
            }
            else
            {
                result = await _buttonBoardPreferenceService.PostAsync(ButtonBoard);
            }

            // Only a 200 reloads the cache and raises the event. The service returns Status 0 on
            // exceptions, so a failed save leaves the edited board in place. First() requires a
            // 200 reply to carry at least one board.
            if (result.Status == 200)
            {
                InitData(result.Data.First());
                OnButtonBoardPreferenceSaved();

            }

            return result;
        }

        /// <summary>
        /// Invoke ButtonBoardPreferenceSaved event.
        /// </summary>
        public void InvokeButtonBoardPreferenceSavedEvent()
        {
            OnButtonBoardPreferenceSaved();
        }

        private void Initialize(ButtonBoard buttonBoard)
        {
            if (buttonBoard != null)
            {
                ButtonBoard = buttonBoard;
                // Versioning is switched on for a downloaded board and for a default board alike.
                ButtonBoard.VersioningEnabled = true;
            }
            else
            {
                // With no server board, a default is built for the logged-in user from the user
                // info cache; the ids are cast to uint, and the hang time starts at 3.
                ButtonBoard = new ButtonBoard
                {
                    UserId = (uint)_userInfoCacheService.Value.LoginInfo.UserId,
                    FirmId = (uint)_userInfoCacheService.Value.LoginInfo.FirmId,
                    RxActivityHangTimeSec = 3,
                    VersioningEnabled = true,
                };
            }

            IsLoaded = true;
        }

        private void OnButtonBoardPreferenceSaved()
        {
            ButtonBoardPreferenceSaved?.Invoke();
        }

        public void RevertButtonBoard(ButtonBoard buttonBoard)
        {
            // Replaces the board directly and bypasses Initialize: IsLoaded and VersioningEnabled
            // stay as they are, and no event is raised.
            ButtonBoard = buttonBoard;
        }

        public void Log()
        {
            // Writes the whole board as JSON to the info log.
            var buttonBoardText = JsonConvert.SerializeObject(ButtonBoard);
            _logService.Info($"ButtonBoard=\"{buttonBoardText}\"");
        }
    }
}
