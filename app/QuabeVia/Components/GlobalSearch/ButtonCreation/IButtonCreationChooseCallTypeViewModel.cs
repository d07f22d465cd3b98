/*
 * Button creation step with read-only self and target firm groups. SelectedCallType is picked from
 * CallTypes, and Next and Back commands move between steps.
 */
namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    using System.Collections.Generic;
    using System.Windows.Input;

    using DrameNix.Common.Controls.Dialog;

    public interface IButtonCreationChooseCallTypeViewModel : IMessageDialogViewModel, IClosable
    {
        ButtonCreationFirmGroup SelfGroup { get; }

        ButtonCreationFirmGroup TargetGroup { get; }

        IList<ButtonCreationCallType> CallTypes { get; }

        ButtonCreationCallType SelectedCallType { get; set; }

        ICommand NextCommand { get; }

        ICommand BackCommand { get; }
    }
}
