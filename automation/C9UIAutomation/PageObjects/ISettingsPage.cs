/*
 * Leads to the settings sub-pages for audio devices, application, button board, neighbors,
 * function buttons, click to call, cloud dial tone and notifications, and handles logout. Each
 * sub-page has both a Get and an Open method returning its page object.
 */
using DrameNix.Common.Automation;
using System;

namespace C9UIAutomation.PageObjects
{
    public interface ISettingsPage
    {
        IAudioDevicesSettingsPage GetAudioDevicesSettings();
        IAudioDevicesSettingsPage OpenAudioDevicesSettings();
        IApplicationSettingsPage GetApplicationSettings();
        IApplicationSettingsPage OpenApplicationSettings();
        IButtonBoardSettingsPage GetButtonBoardSettings();
        IButtonBoardSettingsPage OpenButtonBoardSettings();
        INeighborSettingsPage OpenNeighborSettings();
        INeighborSettingsPage GetNeighborSettings();
        IFunctionButtonsSettingsPage GetFunctionButtonsSettings();
        IFunctionButtonsSettingsPage OpenFunctionButtonsSettings();

        /// <summary>
        /// LogOut and CancelLogOut return nothing; the timed variant takes a TimeSpan and returns
        /// an IExitComplianceProgressViewPage instead.
        /// </summary>
        void LogOut();
        void CancelLogOut();
        IExitComplianceProgressViewPage LogOutAndWaitForComplianceProgressViewPage(TimeSpan timeout);

        IClickToCallSettingsPage OpenClickToCallSettings();
        ICloudDialToneSettingsPage OpenCloudDialToneSettings();

        IClickToCallSettingsPage GetClickToCallSettings();
        ICloudDialToneSettingsPage GetCloudDialToneSettings();

        INotificationsSettingsPage GetNotificationsSettings();
        INotificationsSettingsPage OpenNotificationsSettings();

        /// <summary>
        /// Takes a SettingsPageButtons value, so a test can check a button's presence before
        /// opening its page.
        /// </summary>
        bool IsButtonAvailable(SettingsPageButtons button);
    }
}
