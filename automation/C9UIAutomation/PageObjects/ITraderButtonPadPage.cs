/*
 * Operates the trader button pad. It covers paging, finding buttons by index, label, page or
 * predicate, and access to the favorites, flex and numbered pages. An edit mode, entered with
 * EnterEditMode and left with ExitEditMode, holds members for adding, deleting and renaming pages
 * and for selecting, dragging and deleting buttons. Every member that names a page comes in both a
 * string label form and an int page number form.
 */
using DrameNix.Common.Automation;

using System;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ITraderButtonPadPage : IPageBase
    {
        bool IsFlexView { get; }
        bool IsInEditMode { get; }

        void NavigateToNextPage();
        void NavigateToPreviousPage();

        ITraderButtonPage GetButton(int index);
        ITraderButtonPage GetButton(string label);

        /// <summary>
        /// FindButton adds a label-plus-index overload to the index and label keys that GetButton
        /// takes.
        /// </summary>
        ITraderButtonPage FindButton(int index);
        ITraderButtonPage FindButton(string label);
        ITraderButtonPage FindButton(string label, int index);

        /// <summary>
        /// The button key comes first and the page second, as a label or a number, giving four
        /// overloads.
        /// </summary>
        ITraderButtonPage FindButtonInPage(int index, string pageLabel);
        ITraderButtonPage FindButtonInPage(int index, int pageNumber);
        ITraderButtonPage FindButtonInPage(string label, string pageLabel);
        ITraderButtonPage FindButtonInPage(string label, int pageNumber);

        /// <summary>
        /// The flex-page and favorites-page finders mirror FindButton's three overloads with no
        /// page argument.
        /// </summary>
        ITraderButtonPage FindButtonInFlexPage(int index);
        ITraderButtonPage FindButtonInFlexPage(string label);
        ITraderButtonPage FindButtonInFlexPage(string label, int index);

        ITraderButtonPage FindButtonInFavoritesPage(int index);
        ITraderButtonPage FindButtonInFavoritesPage(string label);
        ITraderButtonPage FindButtonInFavoritesPage(string label, int index);

        /// <summary>
        /// Both take a Func&lt;ITraderButtonPage, bool&gt;; FindFirstButton returns one button and
        /// FindAllButtons a List.
        /// </summary>
        ITraderButtonPage FindFirstButton(Func<ITraderButtonPage, bool> predicate);
        List<ITraderButtonPage> FindAllButtons(Func<ITraderButtonPage, bool> predicate);

        List<ITraderButtonPage> FindButtonsInPage(Func<ITraderButtonPage, bool> predicate, string pageLabel);
        List<ITraderButtonPage> FindButtonsInPage(Func<ITraderButtonPage, bool> predicate, int pageNumber);

        List<ITraderButtonPage> FindButtonsInFavoritesPage(Func<ITraderButtonPage, bool> predicate);


        /// <summary>
        /// The label overload filters by buttonLabel, and GetFromTraderButtons picks one of that
        /// label's matches by index.
        /// </summary>
        List<ITraderButtonPage> GetTraderButtons();
        List<ITraderButtonPage> GetTraderButtons(string buttonLabel);
        ITraderButtonPage GetFromTraderButtons(string buttonLabel, int index);
        List<ITraderButtonPage> GetTraderButtonsOnPage(string pageLabel);
        List<ITraderButtonPage> GetTraderButtonsOnPage(int pageNumber);

        void EnterEditMode();
        void AddPage();
        /// <summary>
        /// index, pageForLineAppearance and saveAndExit are optional, defaulting to null, null and
        /// false.
        /// </summary>
        void AddButton(string buttonToAdd, string pageLabel, int? index = null, string pageForLineAppearance = null, bool saveAndExit = false);
        void AddButton(string buttonToAdd, int pageNumber, int? index = null, string pageForLineAppearance = null, bool saveAndExit = false);
        void DeletePage(string label);
        void DeletePage(int pageNumber);
        void EditPageTitle(string oldLabel, string newLabel);
        void EditPageTitle(int pageNumber, string newLabel);
        /// <summary>
        /// cancelAction defaults to false, so a call with only saveChanges passes false for it.
        /// </summary>
        void ExitEditMode(bool saveChanges, bool cancelAction = false);

        bool IsPageEmpty(string pageLabel);
        bool IsPageEmpty(int pageNumber);
        bool IsSaveButtonEnabled();
        bool IsAddPageButtonEnabled();
        bool IsDeletePageEnabled(string pageLabel);
        bool IsDeletePageEnabled(int pageNumber);

        ITraderButtonSettingsPage GetAdvancedSettings();

        /// <summary>
        /// GetPages returns concrete PagePanelPageModePage objects, while the other page getters
        /// return IPagePanelPage.
        /// </summary>
        List<PagePanelPageModePage> GetPages();
        IPagePanelPage GetFavoritesPage();
        IPagePanelPage GetPage(string pageLabel);
        IPagePanelPage GetPage(int pageNumber);
        IPagePanelPage GetFlexPage();

        void ExpandCollapseCallWells(bool expand);

        /// <summary>
        /// Layout selection comes in single and list forms, either in the view or on a page given
        /// by label or number.
        /// </summary>
        ITraderButtonPage SelectLayoutButtonInView(string buttonLabel);
        List<ITraderButtonPage> SelectLayoutButtonsInView(List<string> buttonLabels);
        List<ITraderButtonPage> SelectLayoutButtonsOnPage(List<string> buttonLabels, string pageLabel);
        List<ITraderButtonPage> SelectLayoutButtonsOnPage(List<string> buttonLabels, int pageNumber);
        ITraderButtonPage SelectLayoutButtonOnPage(string buttonLabel, string pageLabel);
        ITraderButtonPage SelectLayoutButtonOnPage(string buttonLabel, int pageNumber);

        /// <summary>
        /// Returns one bool for the whole list of labels on the given page.
        /// </summary>
        bool VerifyButtonsPresenceOnPage(List<string> buttonLabels, string pageLabel);
        bool VerifyButtonsPresenceOnPage(List<string> buttonLabels, int pageNumber);

        /// <summary>
        /// The drop spot is named either by index or by another button's label; defaultDragLeft
        /// defaults to true.
        /// </summary>
        void DragButtons(string targetPageLabel, string dragButton, int dragToButtonIndex, bool defaultDragLeft = true);
        void DragButtons(int targetPageNumber, string dragButton, int dragToButtonIndex, bool defaultDragLeft = true);
        void DragButtons(string targetPageLabel, string dragButton, string dragToButton, bool defaultDragLeft = true);
        void DragButtons(int targetPageNumber, string dragButton, string dragToButton, bool defaultDragLeft = true);

        void DragButtonsInView(string dragButton, string dragToButton);

        /// <summary>
        /// cancelCdtLineDelete defaults to false; GetSelectedButtonCount reads how many buttons are
        /// selected.
        /// </summary>
        void DeleteSelectedButtons(bool cancelCdtLineDelete = false);
        int GetSelectedButtonCount();

        /// <summary>
        /// These overloads take no drop index or label, only the page and the button to drag.
        /// </summary>
        void DragButtonsToFirstEmptyButton(string targetPageLabel, string dragButton, bool defaultDragLeft = true);
        void DragButtonsToFirstEmptyButton(int targetPageNumber, string dragButton, bool defaultDragLeft = true);

        IFunctionButtonPage GetFunctionButtonPage(FunctionButton functionButton);
    }
}
