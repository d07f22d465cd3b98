// Stands in for IInstantMessage, which no part holds: the mark of a JSON instant message that
// InstantMessageExtensionMethod.ToJson serialises.
namespace DrameNix.Common.Components.Gateway.InstantMessage
{
    public interface IInstantMessage
    {
    }
}
