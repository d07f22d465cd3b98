using System;

namespace QuabeVia.Components.Authentication.LoginServices
{
    /// <summary>
    /// Launching a FailToLoadLocalDataException when QuabeVia cannot load locale data
    /// </summary>
    public class FailToLoadLocalDataException : Exception
    {
        /// <summary>
        /// Launching a FailToLoadLocalDataException when QuabeVia cannot load locale data
        /// </summary>
        /// <param name="msg">The error message of the exception</param>
        /// <param name="exception">The detailed information that cause QuabeVia cannot load local data</param>
        public FailToLoadLocalDataException(string msg, Exception exception) : base(msg, exception)
        {
        }
    }
}
