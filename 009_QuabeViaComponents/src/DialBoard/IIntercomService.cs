using System.ComponentModel;
using System.Threading.Tasks;
using MineTra.Contracts;

namespace QuabeVia.Components.DialBoard
{
    /// <summary>
    /// Controls intercom ringing, tones and do-not-disturb for the dial board, and raises change
    /// notifications for its properties.
    /// </summary>
    public interface IIntercomService : INotifyPropertyChanged
    {
        bool IsDnd { get; set; }
        bool IsDynamicAutoAnswer { get; set; }
        
        /** Incoming intercom call that hasn't been accepted*/
        void IntercomCallURing(string intercomId, bool priority);

        /** Outgoing intercom dial tone */
        void IntercomCallIRing(string intercomId, AudioDeviceTarget device);

        /** Stop the incoming call ringing */
        void IntercomStopURing(string intercomId);

        /** Stop the outgoing call ringing */
        void IntercomStopIRing(string intercomId);

        /** Confirmation tone when a call is established*/
        void PlayConfirmationTone(string intercomId, AudioDeviceTarget device);

        /// <summary>
        /// The parameter order is device first, then id, which is the reverse of the other tone
        /// methods.
        /// </summary>
        void PlayErrorTone(AudioDeviceTarget audioDevice, string intercomId);

        /** The user will not receive Incoming call notifications after this*/
        void OnLogOff();

        /// <summary>
        /// The task result is meant to report the outcome of the auto-answer toggle.
        /// </summary>
        Task<bool> OnToggleDynamicIntercomAutoAnswer();
    }
}
