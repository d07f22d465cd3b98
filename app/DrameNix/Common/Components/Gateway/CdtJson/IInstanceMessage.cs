// Stands in for IInstanceMessage, which no part holds: the mark of a CDT JSON message that
// InstanceMessageExtensionMethod.ToJson serialises.
namespace DrameNix.Common.Components.Gateway.CdtJson
{
    public interface IInstanceMessage
    {
    }
}
