/*
 * Button creation step that picks SelectedGroup from Groups for the read-only User. Unlike the
 * self-group step, it has no TargetGroup.
 */
namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    using System.Collections.Generic;
    using System.Windows.Input;

    using DrameNix.Common.Controls.Dialog;

    public interface IButtonCreationChooseTargetGroupViewModel : IMessageDialogViewModel, IClosable
    {
        ButtonCreationUser User { get; }

        IList<ButtonCreationFirmGroup> Groups { get; set; }

        ButtonCreationFirmGroup SelectedGroup { get; set; }

        ICommand NextCommand { get; }

        ICommand BackCommand { get; }
    }
}
