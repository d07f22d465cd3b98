/*
 * Holds the Symphony login state as a data-contract object and adds a status code to the base
 * login state. Login and auto-login are enabled at construction, and each recalculation turns them
 * on again. A status change reports whether the value actually changed, and the publisher uses
 * that result to decide whether to send the state.
 */
namespace QuabeVia.Components.Authentication.LoginServices.Context
{
    using System.Runtime.Serialization;

    using DrameNix.Common.Models;


    [DataContract]
    public class SymphonyLoginStateContext : LoginStateContextBase, ISymphonyLoginStateContext
    {
        private readonly IApplicationParameters _applicationParameters;

        #region Constructors and Destructors

        public SymphonyLoginStateContext(IApplicationParameters applicationParameters)
        {
            this._applicationParameters = applicationParameters;
            this.CanAutoLogin = true;
            this.CanLogin = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Only SetSymphonyStatusCode changes this value, which keeps the change detection in that
        /// method accurate.
        /// </summary>
        [DataMember]
        public SymphonyLoginStatusCode StatusCode { get; private set; }

        #endregion

        #region Public Methods and Operators

        public override void CalculateCanLogIn()
        {
            this.CanLogin = true;
        }

        public override void CalculateCanAutoLogin()
        {
            this.CanAutoLogin = true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns true only when the code differs from the current one. Setting the same code
        /// twice therefore returns false the second time and leaves the state unchanged.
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
        #endregion
    }
}
