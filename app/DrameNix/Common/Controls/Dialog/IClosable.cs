/*
 * Exposes an ICommand that closes the implementing object.
 */
using System.Windows.Input;

namespace DrameNix.Common.Controls.Dialog
{
	public interface IClosable
	{
		ICommand CloseCommand { get; }
	}
}
