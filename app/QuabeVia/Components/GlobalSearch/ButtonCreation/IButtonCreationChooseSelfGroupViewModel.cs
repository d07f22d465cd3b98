/*
 * Button creation step where SelectedGroup is picked from Groups for the read-only User.
 * TargetGroup is read-only, and Next and Back commands move between steps.
 */
namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    using System.Collections.Generic;
    using System.Windows.Input;

    using DrameNix.Common.Controls.Dialog;

    public interface IButtonCreationChooseSelfGroupViewModel : IMessageDialogViewModel, IClosable
    {
        ButtonCreationUser User { get; }

        ButtonCreationFirmGroup TargetGroup { get; }

        ButtonCreationFirmGroup SelectedGroup { get; set; }

        IList<ButtonCreationFirmGroup> Groups { get; set; }

        ICommand NextCommand { get; }

        ICommand BackCommand { get; }
    }
}
