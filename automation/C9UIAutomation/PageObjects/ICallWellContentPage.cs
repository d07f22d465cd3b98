/*
 * Content of one call well. Read-only properties describe the call and its far end, and methods
 * drive it through mute, hold, transfer, conference, leg control and record on demand. Volume is
 * an integer slider with readable bounds that is set through UI Automation by default, or by mouse
 * click or drag. GetData returns the well's fields as a string dictionary.
 */
using System;
using System.Collections.Generic;
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface ICallWellContentPage : IPageBase, ICallWellContentPageBase, IPageWithButtonContextMenu
    {
        CallWellType Type { get; }
        CallWellState State { get; }
        string Status { get; }
        string Label { get; }
        string Content { get; }
        string ReceiveCallState { get; }
        string Extension { get; }
        string Instance { get; }
        string UnderlyingConnectionFarEndName { get; }
        string UnderlyingConnectionFarEndNumber { get; }
        string UnderlyingConnectionAppearanceInstanceLabel { get; }
        string FarEndName { get; }
        string FarEndNumber { get; }
        string ArIdentifier { get; }
        string AppearanceInstanceLabel { get; }
        string ConferenceOrTransfer { get; }

        string GetCompositePanelText();
        CallWellState GetState();
        string GetStatus();
        Dictionary<string, string> GetData();

        int GetVolumeSliderMinimumValue();
        int GetVolumeSliderMaximumValue();

        int GetVolumeSliderValue();
        void SetVolumeSliderValue(int value, SliderControlType sliderControlType = SliderControlType.UiAutomation);
        void SetVolumeSliderValueWithMouseClick(int value);
        void SetVolumeSliderValueWithMouseDrag(int value);

        bool IsCallMuted { get; }
        void MuteCall(); 
        void UnmuteCall();

        void HoldCall();
        void ReleaseCall();

        void HoldForTransfer();

        void ShowLegList();
        void HideLegList();
        void MuteLeg1();
        void UnMuteLeg1();

        void HoldForConference();
        void SignalFarEnd();

        void ResumeFromTransferOrConferenceHold();
        void CompleteConference();
        void CompleteTransfer();
        bool CanCompleteTransfer();
        /// <summary>
        /// Picks a conference leg row using a caller-supplied predicate, such as a match on Name().
        /// </summary>
        ICallWellLegRowPage GetConferenceLegRow(Func<ICallWellLegRowPage, bool> predicate);

        /// <summary>
        /// enable defaults to true, so a call with no argument passes true; IsRecordOnDemandEnabled
        /// reads the result back.
        /// </summary>
        void ToggleRecordOnDemand(bool enable = true);
        bool IsRecordOnDemandEnabled();
    }
}
