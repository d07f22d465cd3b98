/*
 * Confirmation step contract. It has read-only self group, target group and TargetCallType,
 * editable button labels for self and counterparty, and a TargetPage chosen from Pages. A
 * counterparty members message and Create and Back commands complete it.
 */
namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    using System.Collections.Generic;
    using System.Windows.Input;

    using MineTra.Contracts;

    using DrameNix.Common.Controls.Dialog;
    using DrameNix.Contracts.Pagination;

    public interface IButtonCreationConfirmationViewModel : IMessageDialogViewModel, IClosable
    {
        ButtonCreationFirmGroup SelfGroup { get; }

        ButtonCreationFirmGroup TargetGroup { get; }

        CallType TargetCallType { get; }

        string ButtonLabelForSelf { get; set; }

        string ButtonLabelForCounterParty { get; set; }

        string CounterpartyMembersInfoMessage { get; }

        IConnectionPage TargetPage { get; set; }

        IList<IConnectionPage> Pages { get; set; }

        ICommand CreateCommand { get; }

        ICommand BackCommand { get; }
    }
}
