/*
 * Reads one TV audio connection row. The button label and page come from the first and second text
 * cells, and Cache copies them, together with the base class's Id and add/remove button states,
 * into a snapshot.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CommunityTVAudioConnectionsListItemPage : CommunityConnectionsApprovalListItemPageBase<CommunityTVAudioConnectionsListItemCache>, ICommunityTVAudioConnectionsListItemPage
    {
        internal CommunityTVAudioConnectionsListItemPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public string ButtonLabel => GetDataGridTextElement(0).Text;

        public string Page => GetDataGridTextElement(1).Text;

        public override CommunityTVAudioConnectionsListItemCache Cache()
        {
            return new CommunityTVAudioConnectionsListItemCache(ButtonLabel, Page, GetId(), HasAddButton, AddButtonEnabled, HasRemoveButton, RemoveButtonEnabled);
        }
    }
}
