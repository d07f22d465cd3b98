/*
 * The dial-tone popup with three tabs, activity, dial pad and speed dials, each with an open flag
 * and an Open method that returns the popup. The dial-pad text, the extension, Send and BoxOn
 * calls return the popup too, so calls chain. Speed-dial contacts, speed-dial search results and
 * active calls are read as lists.
 */
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IDialTonePopupPage : ICallWellPopupPage, IPageBase, IDialTonePopupPageBase
    {
        bool IsActivityTabOpened { get; }
        bool IsDialPadTabOpened { get; }
        bool IsSpeedDialsTabOpened { get; }

        IDialTonePopupPage OpenActivityTab();
        IDialTonePopupPage OpenDialPadTab();
        IDialTonePopupPage OpenSpeedDialsTab();

        IDialTonePopupPage DialPadEnterText(string text);
        string GetDialPadText();
        /// <summary>
        /// Edits the dial-pad text that GetDialPadText reads and returns the popup, so more dialing
        /// can follow in the same chain.
        /// </summary>
        IDialTonePopupPage DialBackSpace();
        IDialTonePopupPage Dial(string text);

        string GetDialPadExtension();
        IDialTonePopupPage SetDialPadExtension(string extensionLabel);
        IDialTonePopupPage DialPadSend();
        IDialTonePopupPage DialPadBoxOn();

        List<IDialTonePopupSpeedDialContactPage> GetSpeedDialContactPageList();
        List<IDialTonePopupSpeedDialContactPage> SearchSpeedDials(string text);

        List<IActiveCallRowPage> GetActiveCallsList();
        /// <summary>
        /// Chooses the active call by a predicate over IActiveCallRowPage rows rather than by
        /// position.
        /// </summary>
        void AddActiveCallToConference(System.Func<IActiveCallRowPage, bool> predicate);

        bool HasSpeedDialsContacts();
    }
}
