/*
 * Handles a single trader button: status, state, type, label and text reads, click,
 * press-and-hold, release and call release, pointer moves, volume, and access to its advanced
 * settings and context button. Context-menu members come from IPageWithButtonContextMenu, and
 * process and focus members from IPageBase.
 */
using MineTra.Contracts;

using DrameNix.Common.Automation;

using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ITraderButtonPage : IPageWithButtonContextMenu, IPageBase
    {
        string Status { get; }
        /// <summary>
        /// State and Type can also be read through GetState and GetTraderButtonType.
        /// </summary>
        ButtonState State { get; }
        TraderButtonType Type { get; }

        bool IsEmpty { get; }
        string Label { get; }

        /// <summary>
        /// These return the button, so a press and its release can be chained.
        /// </summary>
        ITraderButtonPage Click();
        ITraderButtonPage ClickAndHold();
        ITraderButtonPage Release();
        ITraderButtonPage ReleaseCall();
        ButtonState GetState();
        TraderButtonType GetTraderButtonType();
        Dictionary<string, string> GetData();
        void MovePointerToButton();
        void MovePointerAwayFromButton();

        string ArIdentifier { get; }
        string ButtonLabel { get; }
        string ButtonContentText { get; }
        string DeviceText { get; }

        string ExtensionNumber { get; }
        string BoxOnLabel { get; }

        string Priority { get; }
        bool IsPriorityDisplay { get; }
        string InstanceId { get; }

        string Privacy { get; }
        bool IsPrivacyDisplayed { get; }

        bool IsMuteIconVisible();

        bool IsEnabled();
        /// <summary>
        /// sliderControlType defaults to SliderControlType.UiAutomation, as on IMasterVolumePage.
        /// </summary>
        void SetVolume(int level, SliderControlType sliderControlType = SliderControlType.UiAutomation);

        void SetVolumeWithMouseClick(int level);
        void SetVolumeWithMouseDrag(int level);

        int GetVolume();
        int GetMinimumVolume();
        int GetMaximumVolume();
        ITraderButtonSettingsPage GetAdvancedSettingsPage();
        ITraderButtonContextButtonPage GetContextButton();
        bool HasContextButton();
    }
}
