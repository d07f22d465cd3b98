/*
 * Read-only view of one board button: its reference number, label, priority and audio device, plus
 * reads of volume, privacy and the current and previous connection state.
 */
using MineTra.Contracts;
using C9StateMachine;

namespace C9ButtonBoard.Contracts
{
    public interface IButtonViewModel
    {
        string C9RefNum { get; }
        string ButtonLabel { get; }
        bool Priority { get; }
        AudioDeviceAvailable AudioDeviceSelected { get; set; }
        AudioDeviceTarget AudioDeviceType { get; }

        int GetVolume();
        IConnectionState GetCurrentState();
        IConnectionState GetPreviousState();
        bool GetPrivacy();
        void LoadButtonUsers();
        bool InitiallyRecorded { get; }
    }
}
