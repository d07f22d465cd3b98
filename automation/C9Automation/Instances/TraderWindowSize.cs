// Stands in for C9Automation.Instances.TraderWindowSize, which the parts name but do not hold: written from its callers (TraderInstance).
namespace C9Automation.Instances
{
    public enum TraderWindowSize
    {
        Minimize,
        Restore,
        Maximize,
        Normal,
        Show
    }
}
