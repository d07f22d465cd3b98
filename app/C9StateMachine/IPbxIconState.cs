// Stands in for IPbxIconState, which no part holds: the three icon flags that a PBX notification
// state answers (PbxNotificationState implements it).
namespace C9StateMachine
{
    public interface IPbxIconState
    {
        bool IsDivert { get; }
        bool HasVoicemail { get; }
        bool IsActive { get; }
    }
}
