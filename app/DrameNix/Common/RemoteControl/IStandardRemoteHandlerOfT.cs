// Stands in for the DrameNix.Common.RemoteControl typed standard handler interface, which no part
// holds; StandardRemoteHandler in QuabeVia/Components/RemoteControl implements it for its button type.
namespace DrameNix.Common.RemoteControl
{
    /// <summary>
    /// A standard handler for the buttons of type T.
    /// </summary>
    public interface IStandardRemoteHandler<T> : IStandardRemoteHandler
    {
    }
}
