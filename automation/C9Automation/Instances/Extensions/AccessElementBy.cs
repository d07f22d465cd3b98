// Stands in for C9Automation.Instances.Extensions.AccessElementBy, which the parts name but do not hold: written from its callers (SessionExtensions).
namespace C9Automation.Instances.Extensions
{
    public enum AccessElementBy
    {
        Id,
        ClassName
    }
}
