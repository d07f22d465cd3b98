/*
 * Declares a password change whose outcome arrives as either a Completed event or a Failed event
 * carrying a message.
 */
using System;
using System.Security;

namespace QuabeVia.Components.Authentication
{
    public interface IChangePasswordService { 
        event Action Completed;
        event Action<string> Failed;
        void Change(string userName, SecureString oldPassword, SecureString newPassword);
    }
}
