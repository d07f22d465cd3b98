/*
 * Declares a contact service that holds a settable, bindable ContactInfoWrapper collection. It
 * offers an async load and a synchronous search that both take search text, contact commands, and
 * a task that places a contact on an IConnectionPage.
 */
#region Imports

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

using System.Windows.Input;
using DrameNix.Common.Components.Pagination;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.ExtensionAppearances;

#endregion

namespace QuabeVia.Components.RequestInvitation
{
    public interface ICommunityContactService
    {
        #region Fields

        ObservableCollection<ContactInfoWrapper> Contacts { get; set; }

        #endregion

        /// <summary>
        /// PLEASE INITIALIZE BEFORE USING DALMEMEX P2P
        /// </summary>
        ISpeedDialExtensionManagerFactory SpeedDialExtensionManagerFactory { get; }

        #region Methods

        Task LoadAsync( string searchText );

        /// <summary>
        /// This is synchronous and returns IEnumerable, so results may be deferred until they are
        /// enumerated, unlike LoadAsync, which is awaited.
        /// </summary>
        IEnumerable<ContactInfoWrapper> Search( string searchText );

        #endregion

        #region Properties

        ICommand AddOutlookAsCloud9ContactCommand { get; }
        ICommand SubscribeCommand { get; }
        ICommand DeleteContactCommand { get; }

        #endregion

        Task AddContactToPage( IConnectionPage selectedPage, ContactInfoWrapper contact );
    }
}
