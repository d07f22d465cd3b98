/*
 * Exposes the audio device names and GUIDs picked for the shout-down, ring-down and right handset
 * roles, each split into input and output. The refresh methods re-read one role's devices, and the
 * flags report the service's state.
 */
namespace MineTra.Contracts
{
    public interface IAudioService
    {
        /// <summary>
        /// Each name below has a matching GUID property; the Ouput spelling is part of the member
        /// names that callers use.
        /// </summary>
        string RingdownInput { get; }
        string RingdownOutput { get; }
        string ShoutdownInput { get; }
        string ShoutdownOuput { get; }
        string RingdownInputGuid { get; }
        string RingdownOutputGuid { get; }
        string RightHandsetInput { get; }
        string RightHandsetOutput { get; }
        string RightHandsetInputGuid { get; }
        string RightHandsetOutputGuid { get; }
        string ShoutdownInputGuid { get; }
        string ShoutdownOuputGuid { get; }

        void RefreshShoutdownPrimary();
        void RefreshDeviceLeft();
        void RefreshDeviceRight();

        /// <summary>
        /// These flags tell whether some role lacks a GUID mapping, whether two devices share a
        /// name, and whether the service is ready.
        /// </summary>
        bool IsGuidMappingIncomplete { get; }
        bool IsDeviceNameDuplicated { get; }
        bool IsInitialized { get; }
    }
}
