/*
 * Button board settings page. Most button operations come in two overloads, one without a button
 * number and one that takes a button number. Buttons can be pinned, set to momentary or latching,
 * assigned a call button by label or by index, and cleared. Board pages can be navigated, selected
 * and renamed, and the page can save its changes or close.
 */
using System.Collections.Generic;

using DrameNix.Common.Components.Core;

namespace C9UIAutomation.PageObjects
{
    public interface IButtonBoardSettingsPage
    {
        IEnumerable<ButtonBoardButtonInfo> GetButtonBoardButtonInfoList();

        void SelectButtonBoardButton(int buttonNumber);

        ButtonBoardButtonInfo GetButtonBoardButtonInfo();
        ButtonBoardButtonInfo GetButtonBoardButtonInfo(int buttonNumber);

        /// <summary>
        /// Both bool parameters are optional: pinned defaults to true and unpinAll defaults to
        /// false.
        /// </summary>
        void SetPinButtonBoardButton(bool pinned = true, bool unpinAll = false);
        void SetPinButtonBoardButton(int buttonNumber, bool pinned = true, bool unpinAll = false);

        bool IsButtonPinned();
        bool IsButtonPinned(int buttonNumber);

        bool IsButtonBoardButtonMomentary();
        bool IsButtonBoardButtonMomentary(int buttonNumber);
        void SetButtonBoardButtonMomentary(bool enabled = true);
        void SetButtonBoardButtonMomentary(int buttonNumber, bool enabled = true);

        void SetButtonBoardButtonLatching(bool enabled = true);
        void SetButtonBoardButtonLatching(int buttonNumber, bool enabled = true);

        IEnumerable<string> GetCallButtonLabelList();
        IEnumerable<string> GetCallButtonLabelList(int buttonNumber);

        bool IsButtonBoardButtonAssigned();
        bool IsButtonBoardButtonAssigned(int buttonNumber);

        string GetButtonBoardButtonCallButtonLabel();
        string GetButtonBoardButtonCallButtonLabel(int buttonNumber);

        void AssignCallButtonToButtonBoardButton(string buttonLabel);
        /// <summary>
        /// The int overload picks the call button by index instead of by label; in the two-int
        /// overload, the first int is the board button number and the second is the call button
        /// index.
        /// </summary>
        void AssignCallButtonToButtonBoardButton(int buttonIndex);
        void AssignCallButtonToButtonBoardButton(int buttonNumber, string buttonLabel);
        void AssignCallButtonToButtonBoardButton(int buttonNumber, int buttonIndex);

        void ClearButtonBoardButton(bool unpinAll = false);
        void ClearButtonBoardButton(int buttonNumber, bool unpinAll = false);

        void NavigateNextButtonBoardPage();

        void NavigatePreviousButtonBoardPage();

        void SelectButtonBoardPage(int pageNumber);

        bool HasCurrentButtonBoardPage();

        int GetCurrentButtonBoardPage();

        string GetButtonBoardPageCustomName();

        string GetButtonBoardPageCustomName(int pageNumber);

        void SetCustomButtonBoardPageName(string pageName);

        void SetCustomButtonBoardPageName(int pageNumber, string pageName);

        void Close();

        void Close(bool cancelClose);

        void SaveChanges();

        string GetTitle();
    }
}
