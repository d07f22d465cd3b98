/*
 * Declares a Prism pub/sub event whose subscribers receive a single string payload.
 */
namespace DrameNix.Common.Events
{
    using global::Prism.Events;

    public class PbxShutdown : PubSubEvent<string>
    {
    }
}
