/*
 * Names the kinds of row laid out on the virtual CloudHub screen.
 */
namespace DrameNix.Common.Automation
{
    public enum VirtualCloudHubScreenRowType
    {
        ButtonDisplayDuo,
        
        BlankRow,

        SimpleCallWell,
        CallWell,

        VolumeAdjust,

        VolumeRight
    }
}
