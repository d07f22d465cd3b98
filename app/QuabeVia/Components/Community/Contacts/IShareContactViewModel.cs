/*
 * Closable dialog view model for sharing a contact. It holds a share mode from
 * VisibilityModesForSharing and two observable target lists, available and selected. Search,
 * select and remove target commands sit beside share and cancel commands.
 */
namespace QuabeVia.Components.Community.Contacts
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    using DrameNix.Common.Community;
    using DrameNix.Common.Controls.Dialog;

    public interface IShareContactViewModel : IMessageDialogViewModel, IClosable
    {
        /// <summary>
        /// Non-nullable, unlike the SharedWith of IAddOrEditContactViewModel, so a mode value is
        /// always held.
        /// </summary>
        ContactShareTarget SharedWith { get; set; }

        IEnumerable<ContactShareTarget> VisibilityModesForSharing { get; }

        ObservableCollection<IShareContactTarget> ShareContactTargetsAvailable { get; set; }

        ObservableCollection<IShareContactTarget> ShareContactTargetsSelected { get; set; }

        ICommand ShareCommand { get; }

        ICommand CancelCommand { get; }

        ICommand SearchTargetCommand { get; }

        ICommand SelectTargetCommand { get; }

        ICommand RemoveTargetCommand { get; }
    }
}
