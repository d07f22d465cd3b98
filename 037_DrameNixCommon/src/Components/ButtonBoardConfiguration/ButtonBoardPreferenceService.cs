/*
 * Sends the button board preference to the server through IProtobufService with GET, POST and PUT,
 * all using the same cmd and action parameters. GetAsync passes on the caller's cancellation
 * source and lets exceptions reach the caller. PostAsync and PutAsync catch every exception and
 * turn it into a StatusResponse with Status 0 and the exception message, so a caller such as the
 * cache service only has to check Status.
 */
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using C9Logging.Contracts;

namespace DrameNix.Common.Components.ButtonBoardConfiguration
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
            var requestParameters = new Dictionary<string, string>
            {
                {"cmd", "buttonboard"},
                {"action", "buttonboard"}
            };

            // No try block here, so a cancellation or transport failure propagates to the caller
            // instead of becoming Status 0.
            return await _protobufService.GetAsync<ButtonBoard>(requestParameters, "Error on Deserializing result from ButtonBoard preferences Get Rest call", null, cancellationTokenSource);
        }

        public async Task<StatusResponse<ButtonBoard>> PostAsync(ButtonBoard data)
        {
            try
            {
                var requestParameters = new Dictionary<string, string>
                {
                    {"cmd", "buttonboard"},
                    {"action", "buttonboard"}
                };

                return await _protobufService.PostAsync<ButtonBoard>(requestParameters, data, "Error on Deserializing result from preference Rest call.");
            }
            catch (TaskCanceledException e)
            {
                _logService.Warn("User preference save cancelled");
                return new StatusResponse<ButtonBoard>
                {
                    Status = 0,
                    StatusMsg = e.Message,
                };
            }
            catch (Exception e)
            {
                _logService.Error(e, "Error when saving user preference");
                return new StatusResponse<ButtonBoard>
                {
                    Status = 0,
                    StatusMsg = e.Message,
                };
            }
        }

        public async Task<StatusResponse<ButtonBoard>> PutAsync(ButtonBoard data)
        {
            try
            {
                var requestParameters = new Dictionary<string, string>
                {
                    {"cmd", "buttonboard"},
                    {"action", "buttonboard"}
                };

                // Same request as PostAsync but sent with PUT; the cache service chooses it when
                // the board already has a positive Id.
                return await _protobufService.PutAsync<ButtonBoard>(requestParameters, data, "Error on Deserializing result from preference Rest call.");
            }
            catch (TaskCanceledException e)
            {
                _logService.Warn("User preference save cancelled");
                return new StatusResponse<ButtonBoard>
                {
                    Status = 0,
                    StatusMsg = e.Message,
                };
            }
            catch (Exception e)
            {
                _logService.Error(e, "Error when saving user preference");
                return new StatusResponse<ButtonBoard>
                {
                    Status = 0,
                    StatusMsg = e.Message,
                };
            }
        }

    }
}
