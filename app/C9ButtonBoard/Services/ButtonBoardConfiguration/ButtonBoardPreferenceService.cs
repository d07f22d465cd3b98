/*
 * Moves the button-board preference to and from the server through IProtobufService, sending the
 * same cmd and action parameters for get, create and update. GetAsync passes the caller's
 * cancellation source through and lets exceptions reach the caller. PostAsync and PutAsync catch
 * every exception and return a StatusResponse with Status 0 and the exception message, so a caller
 * checking for 200 sees an ordinary failure instead of an exception.
 */
using System;
using System.Threading.Tasks;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models;

namespace C9ButtonBoard.Services.ButtonBoardConfiguration
{
    public class ButtonBoardPreferenceService : IButtonBoardPreferenceService
    {
        private readonly ILogService _logService;
        private readonly IProtobufService _protobufService;

        public ButtonBoardPreferenceService(ILogService logService, IProtobufService protobufService)
        {
            _logService = logService;
            _protobufService = protobufService;
        }

        public async Task<StatusResponse<ButtonBoard>> GetAsync(System.Threading.CancellationTokenSource cancellationTokenSource)
        {
            // A new dictionary is built on each call, so concurrent requests never share one
            // parameter set.
            var popParameters = new System.Collections.Generic.Dictionary<string, string>
                                    {
                                        { "cmd", "buttonboard" },
                                        { "action", "buttonboard" }
                                    };

            // There is no try/catch here, so any exception from the call propagates to the caller,
            // unlike in the save methods below.
            return await _protobufService.GetAsync<ButtonBoard>(popParameters, "Error on Deserializing result from ButtonBoard preferences Get Rest call", null, cancellationTokenSource);
        }

        public async Task<StatusResponse<ButtonBoard>> PostAsync(ButtonBoard data)
        {
            try
            {
                var popParameters = new System.Collections.Generic.Dictionary<string, string>
                                        {
                                            { "cmd", "buttonboard" },
                                            { "action", "buttonboard" }
                                        };

                return await _protobufService.PostAsync<ButtonBoard>(popParameters, data, "Error on Deserializing result from preference Rest call.", true);
            }
            catch (TaskCanceledException ex)
            {
                _logService.Warn("User preference save cancelled");
                // Status 0 can never equal 200, so the cache service's SaveAsync keeps its current
                // board and does not raise its saved event.
                StatusResponse<ButtonBoard> sr = new StatusResponse<ButtonBoard>();
                sr.Status = 0;
                sr.StatusMsg = ex.Message;
                return sr;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Error when saving user preference");
                StatusResponse<ButtonBoard> sr = new StatusResponse<ButtonBoard>();
                sr.Status = 0;
                sr.StatusMsg = ex.Message;
                return sr;
            }
        }

        public async Task<StatusResponse<ButtonBoard>> PutAsync(ButtonBoard data)
        {
            try
            {
                var popParameters = new System.Collections.Generic.Dictionary<string, string>
                                        {
                                            { "cmd", "buttonboard" },
                                            { "action", "buttonboard" }
                                        };

                // Same parameters, message and flag as PostAsync, but sent through PutAsync. The
                // cache service chooses this path when the board's Id is above zero.
                return await _protobufService.PutAsync<ButtonBoard>(popParameters, data, "Error on Deserializing result from preference Rest call.", true);
            }
            catch (TaskCanceledException ex)
            {
                _logService.Warn("User preference save cancelled");
                StatusResponse<ButtonBoard> sr = new StatusResponse<ButtonBoard>();
                sr.Status = 0;
                sr.StatusMsg = ex.Message;
                return sr;
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Error when saving user preference");
                StatusResponse<ButtonBoard> sr = new StatusResponse<ButtonBoard>();
                sr.Status = 0;
                sr.StatusMsg = ex.Message;
                return sr;
            }
        }
    }
}
