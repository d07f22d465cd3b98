/*
 * Identified, typed item that reports whether it is ready for the call well.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IConnectionUnderlying : IIdSpecific, ICallType
    {

        bool GetIsReadyForCallWell();


    }
}
