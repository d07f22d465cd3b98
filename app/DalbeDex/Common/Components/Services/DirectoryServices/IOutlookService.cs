using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.TextFormatting;
using DalbeDex.Common.Models;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Pbx;

namespace DalbeDex.Common.Components.Services.DirectoryServices
{
    /// <summary>
    /// Search over Outlook contacts through Office interop, with commands to snooze or disable it.
    /// </summary>
    public interface IOutlookService : IDisposable
    {
        ICommand SnoozeOutlookSearchCommand { get; set; }
        ICommand OutlookSearchDisableCommand { get; set; }
        bool OutlookErrorVisible { get; set; }
        bool OutlookOptionDisabled { get; set; }

        /// <summary>
        /// Saves whether Outlook search is on; the result reports success.
        /// </summary>
        System.Threading.Tasks.Task<bool> SaveAsync(bool isSearchEnabled);
        /// <summary>
        /// Search is set up according to the registration state passed in.
        /// </summary>
        System.Threading.Tasks.Task SetupOutlookSearch(bool isRegistered);

        /// <summary>
        /// This method should be called every time search text changes. 
        /// It filters your trader contact with Outlooks.
        /// </summary>
        /// <param name="searchText">Search text provided by users.</param>
        /// <param name="cloud9Contacts">A list of dalmemex contants that need to be excluded from outlook's searches.
        /// Basically, if any of outlook contact has the same phone number as one of your dalmemex contact, we eliminate it from your outlook contact search.
        /// </param>
        IEnumerable<ContactInfo> FilterOutlookByTraderContacts(string searchText, IEnumerable<ISearchResult> cloud9Contacts);
        /// <summary>
        /// exclude works like cloud9Contacts in FilterOutlookByTraderContacts; null excludes
        /// nothing.
        /// </summary>
        IEnumerable<ContactInfo> SearchOutlookContactsByName(string searchString, IEnumerable<ISearchResult> exclude = null);
    }
}
