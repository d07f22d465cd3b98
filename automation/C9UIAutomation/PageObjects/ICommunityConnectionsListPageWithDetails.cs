/*
 * A connection list that also shows details for a connection: its text, creation date, creator,
 * label, type and Id, plus the list of users.
 */
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ICommunityConnectionsListPageWithDetails : ICommunityConnectionsListPage
    {
        string ConnectionDetails { get; }
        /// <summary>
        /// The creation date comes back as a string, not a DateTime, so callers must parse it
        /// themselves before comparing dates.
        /// </summary>
        string ConnectionDetailsCreatedDate { get; }
        string ConnectionDetailsCreatedBy { get; }
        string ConnectionDetailsLabel { get; }
        string ConnectionDetailsType { get; }
        string ConnectionDetailsId { get; }
        IList<string> Users { get; }
    }
}
