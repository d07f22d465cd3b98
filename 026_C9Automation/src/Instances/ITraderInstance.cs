// Stands in for C9Automation.Instances.ITraderInstance, which the parts name but do not hold: written from its implementers and callers.
namespace C9Automation.Instances
{
    public interface ITraderInstance
    {
    }
}
