/*
 * Exception type that only hands a message and an inner exception to the base Exception
 * constructor.
 */
using System;

namespace QuabeVia.Components.Authentication.LoginServices
{
    public class FailToLoadLocalDataException : Exception
    {
        public FailToLoadLocalDataException(string msg, Exception exception) : base(msg, exception)
        {

        }
    }
}
