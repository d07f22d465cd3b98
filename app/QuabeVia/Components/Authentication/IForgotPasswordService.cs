/*
 * Declares a password reset by user name and email that returns a StatusResponse.
 */
using DrameNix.Common.Models;

namespace QuabeVia.Components.Authentication
{
    public interface IForgotPasswordService
    {
        StatusResponse ResetPassword(string userName, string email);
    }
}
