/*
 * Declares the intercom service: starting, stopping, silencing and unsilencing rings for each
 * intercom id, confirmation and error tones, and the Dnd and receive-call-mode settings. Changes
 * reach listeners in two ways: INotifyPropertyChanged for bindings, and INotifiable for
 * IIntercomListener subscribers.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.Notification;

namespace C9CallTypes.Intercom.Contracts.Services
{
    public interface IIntercomService:INotifyPropertyChanged, INotifiable<IIntercomListener>
    {
        bool IsDnd { get; set; }
        ReceiveCallMode DynamicReceiveCallState { get; set; }
        bool IsSipDynamicAutoAnswer { get; set; }
        bool IsEditingMode { get; }
        /// <summary>
        /// The URing calls take priority and silenced flags, while the IRing calls take an output
        /// device instead.
        /// </summary>
        void IntercomCallURing(string intercomId, bool priority, bool isSilenced);
        void IntercomCallIRing(string intercomId, AudioDeviceTarget device);
        void IntercomStopURing( string intercomId);
        void IntercomStopIRing(string intercomId);
        void IntercomSilenceURing(string intercomId);
        void IntercomUnSilenceURing(string intercomId);
        void PlayConfirmationTone(string intercomId, AudioDeviceTarget device);
        /// <summary>
        /// The arguments here come in the reverse order of PlayConfirmationTone, device first, so
        /// check the order when switching between the two.
        /// </summary>
        void PlayErrorTone(AudioDeviceTarget audioDevice, string intercomId);
        void OnLogOff();
        /// <summary>
        /// Setting the receive state and toggling SIP auto-answer both complete with a bool.
        /// OnSetDynamicIntercomAutoAnswer instead takes the mode directly and returns nothing.
        /// </summary>
        Task<bool> OnSetDynamicIntercomReceiveCallState();
        IEnumerable<ReceiveCallMode> ReceiveCallModeTypes { get; }
        Task<bool> OnToggleSipDynamicIntercomAutoAnswer();
        void OnSetDynamicIntercomAutoAnswer(ReceiveCallMode receiveCallMode);
    }

}
