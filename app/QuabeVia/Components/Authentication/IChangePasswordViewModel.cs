/*
 * View model contract for the forced password change screen: two secure password entries,
 * read-only flags that report whether each password rule is met, a status text and a done command.
 */
using System.Security;
using System.Windows.Input;

namespace QuabeVia.Components.Authentication
{
	public interface IChangePasswordViewModel
	{
		ICommand DoneCommand { get; set; }
		bool AtLeastFifteenCharacters { get; }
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
