/*
 * Names the kinds of button on the virtual CloudHub screen; Empty marks an unfilled slot.
 */
namespace DrameNix.Common.Automation
{
    public enum VirtualCloudHubButtonType
    {
        SimpleButton,

        StandardButton,

        Clear,

        HistoryButton,
        
        Empty
    }
}
