// Stands in for StatusResponseValidator, which no part holds: the IStatusResponseValidator that
// CommonModule registers, written from its callers in the REST services (a false result ends the
// call with the status response) and from the ShellViewModel, which checks the error state when
// RestUnauthorized is published.
using System.Collections.Generic;
using System.Net.Http;
using C9Logging.Contracts;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using Prism.Events;

namespace DrameNix.Common.Components.Core
{
    public class StatusResponseValidator : IStatusResponseValidator
    {
        private readonly ILogService _logService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRestCallErrorLogManager _restCallErrorLogManager;

        public StatusResponseValidator(ILogService logService, IEventAggregator eventAggregator, IRestCallErrorLogManager restCallErrorLogManager)
        {
            _logService = logService;
            _eventAggregator = eventAggregator;
            _restCallErrorLogManager = restCallErrorLogManager;
        }

        public bool Validate(string finalQuery, IDictionary<string, string> parameters, StatusResponse response, HttpResponseMessage responseMessage,
            bool displayDialogWhen401 = true)
        {
            if (responseMessage.IsSuccessStatusCode)
            {
                _restCallErrorLogManager.ClearErrorLog(parameters, RestErrorType.Http);
                return true;
            }

            if (_restCallErrorLogManager.IsLogRequired(parameters, RestErrorType.Http))
            {
                _logService.Error($"query=\"{finalQuery}\" status={(int)responseMessage.StatusCode} message={response.StatusMsg}");
            }

            if (displayDialogWhen401 && ((int)responseMessage.StatusCode).IsUnauthorized())
            {
                _eventAggregator.GetEvent<RestUnauthorized>().Publish(finalQuery);
            }

            return false;
        }

        public bool Validate<T>(string finalQuery, IDictionary<string, string> parameters, StatusResponse<T> response, HttpResponseMessage responseMessage,
            bool displayDialogWhen401 = true)
        {
            return Validate(finalQuery, parameters, (StatusResponse)response, responseMessage, displayDialogWhen401);
        }
    }
}
