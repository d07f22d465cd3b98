/*
 * One call well on a device. Read-only flags report its state. Popups and the content area are
 * fetched or opened. The volume slider is read and set as an int, with its bounds exposed. Call,
 * mute, hold and conference-leg controls act on the call.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface IDeviceCallWellPage : IPageBase, IDeviceCallWellPageBase
    {
        CallWellType Type { get; }
        string Label { get; }
        bool IsIdle { get; }
        bool IsTransferHold { get; }
        bool IsConferenceHold { get; }
        bool IsCallMuted { get; }
        bool IsPopupOpened { get; }

        /// <summary>
        /// Returns the open popup through the general ICallWellPopupPage contract. The typed Get
        /// and Open pairs below return intercom or dial-tone popups instead.
        /// </summary>
        ICallWellPopupPage GetCallWellPopupPage();  

        IIntercomPopupPage OpenIntercomPopupPage();
        IIntercomPopupPage GetIntercomPopupPage();

        IDialTonePopupPage OpenDialTonePopupPage();
        IDialTonePopupPage GetDialTonePopupPage();

        ICallWellContentPage GetCallWellContentPage();

        /// <summary>
        /// The maximum and minimum let callers pick a value inside the slider's range before
        /// calling SetVolumeSliderValue.
        /// </summary>
        int GetVolumeSliderMaximumValue();
        int GetVolumeSliderMinimumValue();
        int GetVolumeSliderValue();
        void SetVolumeSliderValue(int value);

        void HoldCall();
        void HoldForTransfer();
        void HoldForConference();
        void SignalFarEnd();
        void ResumeFromTransferOrConferenceHold();
        void MuteCall();
        void UnmuteCall();
        void ReleaseCall();

        void ShowLegList();
        void HideLegList();
        void MuteLeg1();
        void UnMuteLeg1();

        ICallWellLegRowPage GetConferenceLegRow(System.Func<ICallWellLegRowPage, bool> predicate);
    }
}
