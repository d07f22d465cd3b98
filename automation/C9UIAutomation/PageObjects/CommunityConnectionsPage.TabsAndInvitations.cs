/*
 * Declares the tab enum and the contracts for the community connections contacts list and the
 * create-invitation dialog. It also covers the dialog's search-result, firm-name and intercom tree
 * rows. Only interfaces and an enum are here. The intercom tree has two layers: one exposes raw
 * checkbox, expander and user-list elements, and the other builds checking, expanding and lookup
 * by user name on top of it.
 */
using System.Collections.Generic;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Values are given explicitly, so reordering the members does not change their numbers.
    /// </summary>
    public enum CommunityConnectionsPageTabs
    {
        GroupConnections = 0,
        IntercomConnections = 1,
        Contacts = 2,
        HootConnections = 3,
        TVAudioConnections = 4
    }

    /// <summary>
    /// Adds vertical scrolling, plus a flag for whether the Outlook error is shown and its two
    /// actions, to the generic connections list.
    /// </summary>
    public interface ICommunityContactsListPage : ICommunityConnectionsListPage, IScrollableVertical
    {
        bool OutlookErrorVisible { get; }
        void ClickOutlookErrorTurnOff();
        void ClickOutlookErrorDisable();
    }

    /// <summary>
    /// Works field by field. Get methods read a field's current value or its choices, Set and
    /// Select methods change one field, and IsDoneButtonEnabled can be checked before ClickDone.
    /// </summary>
    public interface ICreateAnInvitationPage
    {
        bool IsDoneButtonEnabled { get; }
        void Close();
        string GetFromSelected();
        List<string> GetFromList();
        void SetFrom(string groupName);
        string GetTo();
        string GetConnectionTypeSelected();
        List<string> GetConnectionTypeList();
        void SetConnectionType(string connectionType);
        string GetButtonLabelForYourFirm();
        void SetButtonLabelForYourFirm(string buttonLabel);
        string GetButtonLabelForCounterpartyFirm();
        void SetButtonLabelForCounterpartyFirm(string buttonLabel);
        List<string> GetPageList();
        void SelectPage(string page);
        string GetSelectedPage();
        bool IsPageSelectable(string page);
        void ClearSelectedPage();
        void ClickDone();
    }

    public interface ICreateInvitationSearchResultPage
    {
        ITextElement GetGroupNameText();
        ITextElement GetCityNameText();
        IButtonElement GetInviteButton();
    }

    public interface ICreateInvitationFirmNamePage
    {
        ITextElement GetFirmNameText();
    }

    public interface ICreateIntercomGroupInvitees
    {
        void CheckGroup(bool check);
        List<ICreateIntercomUserInvitees> ExpandAndListUsers();
        string Name { get; }
        ICreateIntercomUserInvitees GetUserInvitee(string userName);
        List<ICreateIntercomUserInvitees> GetUserInviteesList(string userName);
        /// <summary>
        /// Expand and Collapse return a group, which lets calls be chained, e.g.
        /// group.Expand().GetUserInvitee(name).
        /// </summary>
        ICreateIntercomGroupInvitees Expand();
        ICreateIntercomGroupInvitees Collapse();
    }

    public interface ICreateIntercomUserInvitees
    {
        void CheckUser(bool check);
        string Name { get; }
        
    }

    public interface ICreateInvitationIntercomGroupPage
    {
        string Name { get; }
        ICheckBoxElement GetCheckBox();
        IToggleButtonElement GetExpanderButton();
        IElementList<IElement> GetUsersList();
        ICreateInvitationIntercomUserPage GetUserPage(IElement element);
    }

    public interface ICreateInvitationIntercomUserPage
    {
        string Name { get; }
        ICheckBoxElement GetCheckBox();
    }
}
