/*
 * Which wheel a scroll action uses: WHeel or HWHeel.
 */
namespace C9UIAutomation.Elements
{
    public enum MouseWheel
    {
        WHeel,
        HWHeel
    }
}
