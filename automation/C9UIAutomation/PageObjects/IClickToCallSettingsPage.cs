/*
 * The settings page for click-to-call. Each drop-down setting has three parts: a string getter, a
 * List<string> of choices and a string setter. Registration status and the SIP details are plain
 * strings. Registration for a line is looked up by its line number.
 */
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IClickToCallSettingsPage
    {
        /// <summary>
        /// AutoHold and OutlookSearch can be changed here as properties or through SetAutoHold and
        /// SetOutlookSearch.
        /// </summary>
        bool AutoHold { get; set; }
        bool OutlookSearch { get; set; }
        void Close();

        string GetRegistrationStatus();
        string GetPrimaryLine();
        List<string> GetPrimaryLineList();
        void SetPrimaryLine(string selectedPrimaryLine);
        void SetAutoHold(bool enabled);
        void SetOutlookSearch(bool enabled);
        string GetDigitTimer();
        List<string> GetDigitTimerList();
        void SetDigitTimer(string selectedItem);

        /// <summary>
        /// The SIP values are read-only strings, and no setters are declared for them.
        /// </summary>
        string GetSipProvider();
        string GetSipDomains();
        string GetSipPort();
        string GetSipDialPlan();
        string GetSipMacAddress();
        ClickToCallLineRegistration GetLineRegistration(string lineNumber);
    }
}
