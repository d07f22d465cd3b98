using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using ContactInfo = DrameNix.Common.Community.ContactInfo;

namespace DrameNix.Common.Wpf.Services
{
    /// <summary>
    /// Outlook search service interface
    /// </summary>
    public interface IOutlookService : IDisposable
    {
        ICommand SnoozeOutlookSearchCommand { get; set; }
        ICommand OutlookSearchDisableCommand { get; set; }
        bool OutlookErrorVisible { get; set; }
        bool OutlookOptionDisabled { get; set; }
        Task<bool> SaveAsync(bool isSearchEnabled);
        Task SetupOutlookSearch(bool isRegistered);
        /// <summary>
        /// Returns Outlook contacts that match searchText and are not already among the Dalmemex
        /// results, so no contact appears twice.
        /// </summary>
        IEnumerable<ContactInfo> FilterOutlookByTraderContacts(string searchText, IEnumerable<ISearchResult> cloud9Contacts);
        IEnumerable<ContactInfo> SearchOutlookContactsByName(string searchString, IEnumerable<ISearchResult> exclude = null);
    }
}
