/*
 * Adds a details pane to a connections list. Each property reads the ItemStatus, not the text, of
 * a text element found under OuterPageElement, and Users returns the names GetUserList collects.
 */
using System.Collections.Generic;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public abstract class CommunityConnectionsListPageWithDetailsBase<T, TCache> : CommunityConnectionsListPageBase<T, TCache>
        where T : ICommunityConnectionsListItemPage<TCache> where TCache: ICommunityConnectionsListItemCache
    {
        protected CommunityConnectionsListPageWithDetailsBase(IWindowElement windowElement, ILegacyDataGridElement element, IElement outerPageElement) : base(windowElement, element, outerPageElement)
        {
        }

        /// <summary>
        /// Each property performs a fresh lookup on every read, so nothing is cached between reads.
        /// </summary>
        public string ConnectionDetails => GetTextElement("ConnectionDetailsBlk", OuterPageElement).ItemStatus;

        public string ConnectionDetailsCreatedDate => GetTextElement("ConnectionsDetailsCreatedOn", OuterPageElement).ItemStatus;

        public string ConnectionDetailsCreatedBy => GetTextElement("ConnectionCreatedBlk", OuterPageElement).ItemStatus;

        public string ConnectionDetailsLabel => GetTextElement("ConenctionLabelBlk", OuterPageElement).ItemStatus;

        public string ConnectionDetailsType => GetTextElement("ConnectionTypeBlk", OuterPageElement).ItemStatus;

        public string ConnectionDetailsId => GetTextElement("ConnectionsDetailsId", OuterPageElement).ItemStatus;

        /// <summary>
        /// A new list is built on every read of Users.
        /// </summary>
        public IList<string> Users => GetUserList();
    }
}
