/*
 * Ways a Locator can find an element; None is 0, the default value.
 */
namespace C9UIAutomation.Elements
{
    public enum LocatorType
    {
        None,
        Id,
        AutomationId,
        Name,
        ClassName,
        LocalizedControlType,
        Xpath,
        Element
    }
}
