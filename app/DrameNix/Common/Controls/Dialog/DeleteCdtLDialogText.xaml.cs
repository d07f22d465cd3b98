/*
 * Code-behind that only loads the markup of a dialog text user control.
 */
using System.Windows.Controls;

namespace DrameNix.Common.Controls.Dialog;

public partial class DeleteCdtLDialogText : UserControl
{
    public DeleteCdtLDialogText()
    {
        InitializeComponent();
    }
}
