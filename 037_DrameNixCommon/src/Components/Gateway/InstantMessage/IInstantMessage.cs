// Stands in for the mark of a message sent to a gateway peer as JSON, which ToJson serialises.
namespace DrameNix.Common.Components.Gateway.InstantMessage
{
    public interface IInstantMessage
    {
    }
}
