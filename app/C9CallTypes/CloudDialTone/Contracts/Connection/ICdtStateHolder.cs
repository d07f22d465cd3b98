/*
 * Gives read and write access to a call state together with its extension number.
 */
namespace C9CallTypes.CloudDialTone.Contracts.Connection
{
    using C9StateMachine;

    public interface ICdtStateHolder
    {
        CdtState State { get; set; }
        
        string GetExtensionNumber();
    }
}
