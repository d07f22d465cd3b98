/*
 * Exception type whose two constructors pass a message, and optionally an inner exception,
 * straight to the base Exception.
 */
using System;

namespace QuabeVia.Components.Authentication.LoginServices
{
    public class LoginInvalidDataException : Exception
    {
        public LoginInvalidDataException(string msg) : base(msg)
        {
        }

        public LoginInvalidDataException(string msg, Exception exception) : base(msg, exception)
        {
        }
    }
}
