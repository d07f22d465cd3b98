/*
 * The cloud dial tone settings page. It has the same shape as IClickToCallSettingsPage, with a few
 * differences. Its setters return the page, so calls chain. Registration status is a typed
 * CdtRegistrationStatus rather than a string. It has no SIP getters. Line registration returns a
 * CloudDialToneLineRegistration.
 */
using DrameNix.Common.Automation;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ICloudDialToneSettingsPage
    {
        bool AutoHold { get; set; }
        bool OutlookSearch { get; set; }
        void Close();

        CdtRegistrationStatus GetRegistrationStatus();
        string GetPrimaryLine();
        List<string> GetPrimaryLineList();
        ICloudDialToneSettingsPage SetPrimaryLineList(string selectedItem);
        /// <summary>
        /// The enabled argument defaults to true, so calling SetAutoHold() with no argument passes
        /// true; SetOutlookSearch below works the same way.
        /// </summary>
        ICloudDialToneSettingsPage SetAutoHold(bool enabled = true);
        ICloudDialToneSettingsPage SetOutlookSearch(bool enabled = true);
        string GetDigitTimer();
        List<string> GetDigitTimerList();
        ICloudDialToneSettingsPage SetDigitTimer(string selectedItem);


        CloudDialToneLineRegistration GetLineRegistration(string lineNumber);
    }
}
