using System;

namespace QuabeVia.Components.Authentication.LoginServices
{
    /// <summary>
    /// The exception that will be thrown when login are meeting some invalid value
    /// </summary>
    public class LoginInvalidDataException : Exception
    {
        /// <summary>
        /// Initializing using a message.
        /// </summary>
        /// <param name="msg">The detail information of the exception</param>
        public LoginInvalidDataException(string msg) : base(msg)
        {
        }

        /// <summary>
        /// Initializing using a message, and an inner exception.
        /// </summary>
        /// <param name="msg">The detail information of the exception</param>
        /// <param name="exception">An inner exception </param>
        public LoginInvalidDataException(string msg, Exception exception) : base(msg, exception)
        {
        }
    }
}
