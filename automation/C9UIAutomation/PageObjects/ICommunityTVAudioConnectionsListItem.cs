/*
 * A TV/audio connection row that exposes only its button label and page.
 */
namespace C9UIAutomation.PageObjects
{
    public interface ICommunityTVAudioConnectionsListItem
    {
        string ButtonLabel { get; }
        string Page { get; }
    }
}
