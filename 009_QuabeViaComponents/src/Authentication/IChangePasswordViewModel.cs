/*
 * Describes a change-password form: two SecureString entries, a read-only flag for each password
 * rule, a status message and the command that finishes the change.
 */
using System.Windows.Input;
using System.Security;

namespace QuabeVia.Components.Authentication
{
public interface IChangePasswordViewModel
    {
        ICommand DoneCommand { get; set; }
        bool GreaterThenEightCharacter { get; }
        bool LeastOneLower { get; }
        bool LeastOneNumber { get; }
        bool LeastOneUpper { get; }
        SecureString NewPassword { get; set; }
        bool NoSpecialCharacter { get; }
        SecureString ReenterPassword { get; set; }
        bool StartsWithCharacter { get; }
        string StatusUpdate { get; set; }
    }
}
