/*
 * Holds the state of a login attempt in which login and auto-login are always permitted, along
 * with a serializable login status code. The status-code setter reports whether the value actually
 * changed, so that callers such as the publisher push an update only on a real change.
 */
using System.Runtime.Serialization;
using DrameNix.Common.Models;
using QuabeVia.Components.Authentication.LoginServices.Context;

namespace C9SymphonyIntegration.Login
{
    [DataContract]
    public class SymphonyLoginStateContext : LoginStateContextBase, ISymphonyLoginStateContext
    {
        private readonly IApplicationParameters _applicationParameters;

        public SymphonyLoginStateContext(IApplicationParameters applicationParameters)
        {
            _applicationParameters = applicationParameters;
            CanAutoLogin = true;
            CanLogin = true;
        }

        public override void CalculateCanLogIn()
        {
            this.CanLogin = true;
        }

        public override void CalculateCanAutoLogin()
        {
            this.CanAutoLogin = true;
        }

        [DataMember]
        public SymphonyLoginStatusCode StatusCode { get; private set; }

        /// <summary>
        /// Returns true only when the code differs from the current value; for example, setting
        /// TransientError twice returns true and then false.
        /// </summary>
        public bool SetSymphonyStatusCode(SymphonyLoginStatusCode statusCode)
        {
            if (StatusCode != statusCode)
            {
                StatusCode = statusCode;
                return true;
            }
            return false;
        }
    }
}
