/*
 * Keeps the user's ButtonBoard preference in memory, loading and saving it through
 * IButtonBoardPreferenceService. GetAsync only downloads and logs, leaving ButtonBoard unchanged.
 * InitData sets ButtonBoard, or a default when given null, and marks IsLoaded. SaveAsync reads
 * ButtonBoard.Id, so InitData must run first, and a successful save reloads the board and raises
 * ButtonBoardPreferenceSaved.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using Newtonsoft.Json;

namespace C9ButtonBoard.Services.ButtonBoardConfiguration
{
    public class ButtonBoardPreferenceCacheService : IButtonBoardPreferenceCacheService
    {
        private readonly ILogService _logService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IButtonBoardPreferenceService _buttonBoardPreferenceService;

        public event Action ButtonBoardPreferenceSaved;

        public ButtonBoardPreferenceCacheService(ILogService logService, IUserInfoCacheService userInfoCacheService, IButtonBoardPreferenceService buttonBoardPreferenceService)
        {
            _logService = logService;
            _userInfoCacheService = userInfoCacheService;
            _buttonBoardPreferenceService = buttonBoardPreferenceService;
        }

        public bool IsLoaded { get; private set; }
        public ButtonBoard ButtonBoard { get; private set; }

        public async Task<StatusResponse<ButtonBoard>> GetAsync(string userName, System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            StatusResponse<ButtonBoard> data = await _buttonBoardPreferenceService.GetAsync(cancellationTokenSource);
            // Cleared before the status check and never set again here, so IsLoaded stays false
            // until InitData runs, whatever the status.
            IsLoaded = false;
            // Only the log level depends on the status: 200 and 404 log as Info, anything else
            // logs as Error with StatusMsg. The response itself is returned unchanged.
            if (data.Status == 200)
            {
                _logService.Info("ButtonBoard download task for user " + userName + " completed.");
            }
            else if (data.Status == 404)
            {
                _logService.Info("ButtonBoard not found for user " + userName);
            }
            else
            {
                _logService.Error("ButtonBoard download task for user " + userName + " error with exceptions " +
                                  data.StatusMsg);
            }

            return data;
        }

        public void InitData(ButtonBoard data)
        {
            IsLoaded = false;
            
            Initialize(data);
        }

        public async Task<StatusResponse<ButtonBoard>> SaveAsync()
        {
            StatusResponse<ButtonBoard> statusResponse;
            // An Id above zero sends the board through Put; any other Id sends it through Post.
            if (ButtonBoard.Id > 0)
            {
                statusResponse = await _buttonBoardPreferenceService.PutAsync(ButtonBoard);
            }
            else
            {
                statusResponse = await _buttonBoardPreferenceService.PostAsync(ButtonBoard);
            }

            if (statusResponse.Status == 200)
            {
                // The first board in the response replaces the local one before listeners are
                // notified, and First throws if Data is empty. Any other status, including the 0
                // that the preference service returns on failure, leaves ButtonBoard and IsLoaded
                // as they were.
                InitData(statusResponse.Data.First());
                ButtonBoardPreferenceSaved?.Invoke();
            }

            return statusResponse;
        }

        public void InvokeButtonBoardPreferenceSavedEvent()
        {
            ButtonBoardPreferenceSaved?.Invoke();
        }

        private void Initialize(ButtonBoard buttonBoard)
        {
            if (buttonBoard != null)
            {
                ButtonBoard = buttonBoard;
                // Versioning is forced on for a supplied board as well as for the default one.
                ButtonBoard.VersioningEnabled = true;
            }
            else
            {
                // With no board supplied, a default is built from the logged-in user's ids, with
                // an RxActivityHangTimeSec of 3.
                ButtonBoard = new ButtonBoard() 
                {
                    UserId = (uint)_userInfoCacheService.Value.LoginInfo.UserId,
                    FirmId = (uint)_userInfoCacheService.Value.LoginInfo.FirmId,
                    RxActivityHangTimeSec = 3,
                    VersioningEnabled = true,
                };
            }

            IsLoaded = true;
        }

        /// <summary>
        /// Swaps the board in directly, without touching IsLoaded or VersioningEnabled and without
        /// raising the saved event.
        /// </summary>
        public void RevertButtonBoard(ButtonBoard buttonBoard)
        {
            ButtonBoard = buttonBoard;
        }

        public void Log()
        {
            string result = JsonConvert.SerializeObject(ButtonBoard);
            _logService.Info("ButtonBoard=\"" + result + "\"");
        }
    }
}
