/*
 * Sends a resetPassword request carrying the user name and email through the REST call service. It
 * hands the resulting status response straight back to the caller. Unlike the change-password
 * call, the request blocks the caller and passes false as PostData's last argument.
 */
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models;
using System.Collections.Generic;

namespace QuabeVia.Components.Authentication
{
    public class ForgotPasswordService : IForgotPasswordService
    {
        private readonly IConnectionProvider _connectionProvider;
        private readonly IRestCallService _restCallService;

        public ForgotPasswordService(IRestCallService restCallService, IConnectionProvider connectionProvider)
        {
            _restCallService = restCallService;
            _connectionProvider = connectionProvider;
        }

        /// <summary>
        /// The StatusResponse is returned as PostData gives it, without checking its status here.
        /// </summary>
        public StatusResponse ResetPassword(string userName, string email)
        {
            string passwordResetToken = "<login-token>";
            Dictionary<string, string> postKeyValuePairs = new Dictionary<string, string>
            {
                {"cmd", "resetPassword"},
                {"auth", passwordResetToken},
                {"username", userName},
                {"email", email}
            };

            return _restCallService.PostData(postKeyValuePairs, "Error on Deserializing result from password forget Rest call.", false);
        }
    }
}
