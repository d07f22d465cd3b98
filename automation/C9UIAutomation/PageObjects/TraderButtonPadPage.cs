using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Buttons;

namespace C9UIAutomation.PageObjects
{
    public class TraderButtonPadPage : TraderButtonPadPageBase, ITraderButtonPadPage
    {
        public TraderButtonPadPage(IWindowElement windowElement) : base(windowElement) { }

        /// <summary>
        /// ItemType carries "True" or "False"; any other text makes bool.Parse throw.
        /// </summary>
        public bool IsFlexView => bool.Parse(ItemType);
        /// <summary>
        /// ItemStatus carries "True" or "False"; any other text makes bool.Parse throw.
        /// </summary>
        public bool IsInEditMode => bool.Parse(ItemStatus);

        /// <summary>
        /// Enters edit mode. This will do nothing if the view is already in edit mode.
        /// </summary>
        public void EnterEditMode()
        {
            if (IsInEditMode)
                return;

            // Notifications are closed first so they do not cover the edit-mode button.
            TraderWindowPage windowPage = new TraderWindowPage(WindowElement);
            windowPage.CloseAllNotifications();
            GetEditModeButton().Click();

        }

        /// <summary>
        /// Determines if the save button is enabled meaning if you have made changes while in layout edit mode
        /// </summary>
        /// <returns>returns if the button is enabled</returns>
        public bool IsSaveButtonEnabled()
        {
            return GetSaveButton().Enabled;
        }

        public void ExpandCollapseCallWells(bool expand)
        {
            IBorderElement expandCollapseCallWell;
            // GetFlexPage is called only to confirm flex mode is present; its failure is rewrapped
            // with a clearer message.
            try
            {
                GetFlexPage();
            }
            catch (Exception e)
            {
                throw new Exception("Flex mode required to expand or collapse call wells.", e);
            }
            expandCollapseCallWell = GetExpandCollapseCallWell();

            // The call-well element's status gives its current expanded state; clicking only when
            // it differs keeps the call idempotent.
            if (bool.Parse(expandCollapseCallWell.ItemStatus) == expand)
                return;

            expandCollapseCallWell.Click();
        }

        private void EditPageTitle(Func<IElement> getPagePanelElement, string newLabel)
        {
            // Outside edit mode this returns silently and renames nothing.
            if (!IsInEditMode)
                return;

            PagePanelPageModePage pagePanelPageModePage = GetPagePanelPageModePage(getPagePanelElement());
            var pageTitle = pagePanelPageModePage.GetPageTitle();
            PageTitlePageBase pageTitlePageBase = GetPageTitlePageBase(pageTitle);

            // Edit, type, save must run in this order; the title box is only editable after the
            // edit button is clicked.
            pageTitlePageBase.GetEditTitleButton().Click();
            pageTitlePageBase.GetTitleTextBox().SetValue(newLabel);
            pageTitlePageBase.GetSaveTitleButton().Click();
        }

        public void EditPageTitle(string oldLabel, string newLabel)
        {
            EditPageTitle(GetPagePanelElementGetter(oldLabel), newLabel);
        }

        public void EditPageTitle(int pageNumber, string newLabel)
        {
            EditPageTitle(GetPagePanelElementGetter(pageNumber), newLabel);
        }

        /// <summary>
        /// Exits edit mode and optionally saves changes before exiting
        /// </summary>
        /// <param name="saveChanges">Determines if the changes will be saved</param>
        /// <param name="cancelAction">Only used if there are unsaved changes when exiting edit mode. Determines if a dialog will show for unsaved changes and what that dialog answer will be.
        /// <para>There are two dialogs that can appear. One if there are orphaned buttons and another if unsaved changes exist on exiting the edit mode. They are the same dialog just with different text. 
        ///    <paramref name="cancelAction"/> Will dictate how this dialog will handle the exit process. 
        /// </para> If the paramater is set to <c>True</c> then the dialog will say No. If set to <c>false</c> then it will say Yes and finish exiting the edit mode
        /// </param>
        public void ExitEditMode(bool saveChanges, bool cancelAction = false)
        {
            if (!IsInEditMode)
                return;

            // Save is clicked only when there are changes and saving was requested; otherwise
            // cancel is clicked, which may prompt about unsaved changes.
            IButtonElement saveButton = GetSaveButton();
            if (saveButton.Enabled && saveChanges)
                saveButton.Click();
            else
                GetCancelButton().Click();

            // A confirmation dialog may follow either button; cancel=true answers No and keeps
            // edit mode, false answers Yes.
            CancelAction(cancelAction);
        }

        private void CancelAction(bool cancel)
        {
            TraderWindowPage windowPage = new TraderWindowPage(WindowElement);
            // No dialog means nothing to answer, and the method returns.
            if (!windowPage.IsMessageDialogShown())
                return;

            IMessageDialogPage messageDialogPage = windowPage.GetMessageDialogPage();
            if (cancel)
            {
                messageDialogPage.No();
            }
            else
            {
                messageDialogPage.Yes();
            }
        }

        /// <summary>
        /// Gets a list of buttons that are on the button pad. Calls should first use the <c>EnterEditMode</c> function.
        /// </summary>
        /// <returns>The list of buttons on the trader button pad</returns>
        public List<ITraderButtonPage> GetTraderButtons()
        {
            return ToNonEmptyTraderButtonPageList(GetTraderButtonList().GetItems()).ToList();
        }

        /// <summary>
        /// This function will return all the buttons that has the input <paramref name="buttonLabel"/> label.
        /// </summary>
        /// <param name="buttonLabel">The label of all the buttons that the calling function is looking for</param>
        /// <returns>The list of buttons that has the label passed in</returns>
        public List<ITraderButtonPage> GetTraderButtons(string buttonLabel)
        {
            return ToNonEmptyTraderButtonPageList(GetTraderButtonList(buttonLabel).GetItems()).ToList();
        }

        /// <summary>
        /// This function will return the button with <paramref name="buttonLabel"/> from the <paramref name="index"/> found using that label.
        /// </summary>
        /// <param name="buttonLabel">The label of all the buttons that the calling function is looking for</param>
        /// <param name="index">The index in the label collection. If calling <c>GetFromTraderButtons("meet me 11", 2);</c> then the number will reflect which button with label "meet me 11" will be retrieved </param>
        /// <returns>The button found using the label and then the number of them</returns>
        public ITraderButtonPage GetFromTraderButtons(string buttonLabel, int index)
        {
            List<IButtonElement> buttonList = GetTraderButtonList(buttonLabel).GetItems();
            // Empty slots count toward the index here, unlike GetTraderButtons; ElementAt throws
            // when index is out of range.
            return ToTraderButtonPageList(buttonList).ElementAt(index);
        }

        /// <summary>
        /// Gets all the <c>ITraderButtonPage</c> for the page with name provided
        /// </summary>
        /// <param name="pageLabel">The label of the page. There is a possibility of passing in "Favorites" as well</param>
        /// <returns>List of all the <c>ITraderButtonPage</c> on the page</returns>
        public List<ITraderButtonPage> GetTraderButtonsOnPage(string pageLabel)
        {
            int pageNumber;
            // A "Page N" label is delegated to the number overload so default-named pages are
            // resolved by number.
            if (IsPageWithoutLabel(pageLabel) && TryParsePageNumber(pageLabel, out pageNumber))
                return GetTraderButtonsOnPage(pageNumber);
            
            // Only displayed buttons are kept, and empty slots are dropped.
            return ToNonEmptyTraderButtonPageList(
                 GetPageTraderButtonList(pageLabel).GetItems().Where(x => x.Displayed)
            ).ToList();
        }

        /// <summary>
        /// Gets all the <c>ITraderButtonPage</c> for the page with number provided
        /// </summary>
        /// <param name="pageNumber">The number label of the page</param>
        /// <returns>List of all the <c>ITraderButtonPage</c> on the page</returns>
        public List<ITraderButtonPage> GetTraderButtonsOnPage(int pageNumber)
        {
            return ToNonEmptyTraderButtonPageList(
                GetPageTraderButtonList(PageName(pageNumber)).GetItems().Where(x => x.Displayed)
           ).ToList();
        }

        /// <summary>
        /// Move to the next page in the list if possible.
        /// </summary>
        public void NavigateToNextPage()
        {
            GetNextPageButton().Click();
        }

        /// <summary>
        /// Move to the previous page in the list if possible.
        /// </summary>
        public void NavigateToPreviousPage()
        {
            GetPreviousPageButton().Click();
        }

        /// <summary>
        /// This function will find the first instance of a button on the trader button pad that has the passed in label
        /// </summary>
        /// <param name="buttonLabel"> The label belonging to a button to be selected </param>
        /// <returns>The button that was selected</returns>
        public ITraderButtonPage SelectLayoutButtonInView(string buttonLabel)
        {
            if (!IsInEditMode)
                throw new Exception("Cannot Select buttons when not in edit mode.");

            // Resolves the label over the whole pad, not a single page.
            ITraderButtonPage button = GetButton(buttonLabel);
            if (button == null)
                throw new Exception("Could not find any buttons named " + buttonLabel + " ");

            button.Click();
            return button;
        }

        /// <summary>
        /// This function will find the first instance of every button with a label that was passed in
        /// </summary>
        /// <param name="buttonLabels"> The labels belonging to multiple buttons to be selected </param>
        /// <returns>The list of buttons that was selected</returns>
        public List<ITraderButtonPage> SelectLayoutButtonsInView(List<string> buttonLabels)
        {
            if (!IsInEditMode)
                throw new Exception("Cannot Select buttons when not in edit mode.");
            List<ITraderButtonPage> traderButtonList = new List<ITraderButtonPage>();

            foreach (var label in buttonLabels)
            {
                // Each label's button is clicked right after it is found; a missing label fails
                // midway, leaving earlier buttons selected.
                ITraderButtonPage button = GetButton(label);
                button.Click();
                traderButtonList.Add(button);
            }
            // Reached only when the list of labels is empty, since every label adds a button or
            // throws first.
            if (traderButtonList.Count == 0)
                throw new Exception($"Could not find any buttons named {buttonLabels} ");
            return traderButtonList;
        }

        /// <summary>
        /// This function will return the number of buttons currently selected.
        /// </summary>
        public int GetSelectedButtonCount()
        {
            if (!IsInEditMode)
                throw new Exception("Cannot Select buttons when not in edit mode.");

            // An unparsable or missing count reads as 0.
            int.TryParse(GetSelectButtonsCountTextElement().ItemStatus, out int numberOfButtonsSelected);
            return numberOfButtonsSelected;
        }

        private List<ITraderButtonPage> SelectLayoutButtonsOnPage(List<string> buttonLabels, Func<IElement> getPagePanelElement, string pageDescription)
        {
            if (!IsInEditMode)
                throw new Exception("Cannot Select buttons when not in edit mode.");

            var traderButtonList = new List<ITraderButtonPage>();

            foreach (var label in buttonLabels)
            {
                // A missing label throws from FindButtonInPage after earlier buttons are already
                // selected.
                ITraderButtonPage button = FindButtonInPage(label, getPagePanelElement, pageDescription);
                button.Click();
                traderButtonList.Add(button);
            }
            // Reached only for an empty label list.
            if (traderButtonList.Count == 0)
                throw new Exception($"Could not find any buttons named {buttonLabels} ");

            return traderButtonList;
        }

        /// <summary>
        /// This function will find the first instance of every button with a label that was passed in
        /// Begins the seach on the specified page
        /// </summary>
        /// <param name="buttonLabels">A list of buttons to be selected</param>
        /// <param name="pageLabel">The page to select the button(s) of</param>
        /// <returns>The list of buttons that has been selected</returns>
        public List<ITraderButtonPage> SelectLayoutButtonsOnPage(List<string> buttonLabels, string pageLabel)
        {
            return SelectLayoutButtonsOnPage(
                buttonLabels,
                GetPagePanelElementGetter(pageLabel),
                pageLabel);
        }

        /// <summary>
        /// This function will find the first instance of every button with a label that was passed in
        /// Begins the seach on the specified page
        /// </summary>
        /// <param name="buttonLabels">A list of buttons to be selected</param>
        /// <param name="pageNumber">The page number to select the button(s) of</param>
        /// <returns>The list of buttons that has been selected</returns>
        public List<ITraderButtonPage> SelectLayoutButtonsOnPage(List<string> buttonLabels, int pageNumber)
        {
            return SelectLayoutButtonsOnPage(
                buttonLabels,
                GetPagePanelElementGetter(pageNumber),
                $"{pageNumber}");
        }

        private ITraderButtonPage SelectLayoutButtonOnPage(string buttonLabel, Func<IElement> getPagePanelElement, string pageDescription)
        {
            if (!IsInEditMode)
                throw new Exception("Cannot Select buttons when not in edit mode.");

            ITraderButtonPage button = FindButtonInPage(buttonLabel, getPagePanelElement, pageDescription);
            button.Click();
            return button;
        }

        /// <summary>
        /// This function will find the first instance of a button on the trader button pad that has the passed in label
        /// </summary>
        /// <param name="buttonLabel"> The label belonging to a button to be selected </param>
        /// <param name="pageLabel">The page to select the button(s) of</param>
        /// <returns> The Button that was selected</returns>
        public ITraderButtonPage SelectLayoutButtonOnPage(string buttonLabel, string pageLabel)
        {
            return SelectLayoutButtonOnPage(
                buttonLabel,
                GetPagePanelElementGetter(pageLabel),
                pageLabel);
        }

        /// <summary>
        /// This function will find the first instance of a button on the trader button pad that has the passed in label
        /// </summary>
        /// <param name="buttonLabel"> The label belonging to a button to be selected </param>
        /// <param name="pageNumber">The page to select the button(s) of</param>
        /// <returns>The Button that was selected</returns>
        public ITraderButtonPage SelectLayoutButtonOnPage(string buttonLabel, int pageNumber)
        {
            return SelectLayoutButtonOnPage(
                buttonLabel,
                GetPagePanelElementGetter(pageNumber),
                $"{pageNumber}");
        }

        private bool VerifyButtonsPresenceOnPage(List<string> buttonLabels, Func<IElement> getPagePanelElement, string pageDescription)
        {
            PagePanelPageModePage pagePanelPage = GetPagePanelPageModePage(getPagePanelElement());

            foreach (var label in buttonLabels)
            {
                // Stops at the first label not found on the page; an empty list returns true.
                if (!TryGetButtonElement(label, pagePanelPage, out _))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Function tells if all buttons are on this page.
        /// </summary>
        /// <param name="buttonLabels">List of buttons to check for</param>
        /// <param name="pageLabel">The page to find the button(s) on</param>
        /// <returns>A bool to see if all the buttons in a list are on a single page</returns>
        public bool VerifyButtonsPresenceOnPage(List<string> buttonLabels, string pageLabel)
        {
            return VerifyButtonsPresenceOnPage(
                buttonLabels,
                GetPagePanelElementGetter(pageLabel),
                pageLabel);
        }

        /// <summary>
        /// Function tells if all buttons are on this page.
        /// </summary>
        /// <param name="buttonLabels">List of buttons to check for</param>
        /// <param name="pageNumber">The page to find the button(s) on</param>
        /// <returns>A bool to see if all the buttons in a list are on a single page</returns>
        public bool VerifyButtonsPresenceOnPage(List<string> buttonLabels, int pageNumber)
        {
            return VerifyButtonsPresenceOnPage(
                buttonLabels,
                GetPagePanelElementGetter(pageNumber),
                $"{pageNumber}");
        }

        private void DragTo(string dragButton, Func<IElement> dragTarget, bool defaultDragLeft = true)
        {
            if (!IsInEditMode)
                throw new Exception("Cannot Drag button to another location when not in edit mode.");

            IElement editModePad = GetButtonPadPageElement();
            // The arrow is fixed for the whole drag, so scrolling only ever moves in one
            // direction; a target on the other side is never reached.
            IElement dragArrow = defaultDragLeft ? GetLeftDragToElement() : GetRightDragToElement();
            IDraggableButtonElement button = GetTraderButtonButton(dragButton);

            // Up to 100 attempts: each pass re-resolves the target, and any failure (target off
            // screen, stale element) holds the button over the page arrow for 1.5 seconds to
            // scroll the pad, then back over the pad before trying again.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // The target getter runs again on each pass, so the page panel is looked up
                    // after every scroll and not held from the first attempt.
                    IElement t = dragTarget();
                    // A null target is handled like any other failure, so the pad is scrolled
                    // before the next attempt.
                    if (t == null)
                        throw new Exception("Drag target not found.");
                    button.DragAndDrop(t);
                }
                catch
                {
                    button.DragAndHold(dragArrow);
                    Thread.Sleep(1500);
                    button.DragAndHold(editModePad);
                    continue;
                }
                return;
            }

            throw new Exception($"Could not drag button {dragButton} to its target.");
        }

        private void DragButtonsToFirstEmptyButton(Func<IElement> getPagePanelElement, string dragButton, bool defaultDragLeft = true)
        {
            // Targets the first empty slot on the page; a full page yields no target, and every
            // drag attempt is used up.
            DragTo(dragButton,
                () => GetPagePanelPageModePage(getPagePanelElement())
                  .GetTraderButtonList().GetItems()
                  .Select(e => GetTraderButtonPage(e).IsEmpty ? e : null)
                  .FirstOrDefault(v => v != null),
              defaultDragLeft);
        }

        /// <summary>
        /// Grabs the specified button and drags it left or right to the specific page looking for the first empty button to place it in if the third parameter is true. Otherwise drags it to the right.
        /// </summary>
        /// <param name="targetPageLabel">The label or name of the page to drag the button to (when third parameter is false)</param>
        /// <param name="dragButton">This is the button to drag. Cannot currently drag empty buttons or stacks </param>
        /// <param name="defaultDragLeft">This determines if dragging is to the left or the right as default. This only matters for when there is overflow. I.E. The left arrow button switches to the right arrow if there is no room to drag the button to the left. Defaults to the left and defaults placing on first empty spot if true</param>
        public void DragButtonsToFirstEmptyButton(string targetPageLabel, string dragButton, bool defaultDragLeft = true)
        {
            DragButtonsToFirstEmptyButton(
                GetPagePanelElementGetter(targetPageLabel),
                dragButton,
                defaultDragLeft);
        }

        /// <summary>
        /// Grabs the specified button and drags it left or right to the specific page looking for the first empty button to place it in if the third parameter is true. Otherwise drags it to the right.
        /// </summary>
        /// <param name="targetPageNumber">The number of the page to drag the button to</param>
        /// <param name="dragButton">This is the button to drag. Cannot currently drag empty buttons or stacks </param>
        /// <param name="defaultDragLeft">This determines if dragging is to the left or the right as default. This only matters for when there is overflow. I.E. The left arrow button switches to the right arrow if there is no room to drag the button to the left. Defaults to the left and defaults placing on first empty spot if true</param>
        public void DragButtonsToFirstEmptyButton(int targetPageNumber, string dragButton, bool defaultDragLeft = true)
        {
            DragButtonsToFirstEmptyButton(
                GetPagePanelElementGetter(targetPageNumber),
                dragButton,
                defaultDragLeft);
        }

        private void DragButtons(Func<IElement> getPagePanelElement, string dragButton, int dragToButtonIndex, bool defaultDragLeft = true)
        {
            DragTo(dragButton, 
                () =>
                {
                    // The index counts all slots on the page, empty ones included; an invalid
                    // index leaves the target null.
                    TryGetButtonElement(dragToButtonIndex, GetPagePanelPageModePage(getPagePanelElement()), out var buttonElement);
                    return buttonElement;
                }, 
                defaultDragLeft);
        }

        /// <summary>
        /// Grabs the specified button and drags it left or right to the specific page given a specific button index as a location. If the fourth parameter is true, drags it to the left otherwise drags it to the right
        /// </summary>
        /// <param name="targetPageLabel">The label of the page to drag the button to</param>
        /// <param name="dragButton">This is the button to drag. Cannot currently drag empty buttons or stacks </param>
        /// <param name="dragToButtonIndex">This defines the specific button to drag on top of. This only works for index based button dragging and the button must have a setting on it to take a button drop.</param>
        /// <param name="defaultDragLeft">This determines if dragging is to the left or the right as default. This only matters for when there is overflow. I.E. The left arrow button switches to the right arrow if there is no room to drag the button to the left. Defaults to the left and defaults placing on first empty spot if true</param>
        public void DragButtons(string targetPageLabel, string dragButton, int dragToButtonIndex, bool defaultDragLeft = true)
        {
            DragButtons(GetPagePanelElementGetter(targetPageLabel), dragButton, dragToButtonIndex, defaultDragLeft);
        }

        /// <summary>
        /// Grabs the specified button and drags it left or right to the specific page given a specific button index as a location. If the fourth parameter is true, drags it to the left otherwise drags it to the right
        /// </summary>
        /// <param name="targetPageNumber">The number of the page to drag the button to</param>
        /// <param name="dragButton">This is the button to drag. Cannot currently drag empty buttons or stacks </param>
        /// <param name="dragToButtonIndex">This defines the specific button to drag on top of. This only works for index based button dragging and the button must have a setting on it to take a button drop.</param>
        /// <param name="defaultDragLeft">This determines if dragging is to the left or the right as default. This only matters for when there is overflow. I.E. The left arrow button switches to the right arrow if there is no room to drag the button to the left. Defaults to the left and defaults placing on first empty spot if true</param>
        public void DragButtons(int targetPageNumber, string dragButton, int dragToButtonIndex, bool defaultDragLeft = true)
        {
            DragButtons(GetPagePanelElementGetter(targetPageNumber), dragButton, dragToButtonIndex, defaultDragLeft);
        }

        private void DragButtons(Func<IElement> getPagePanelElement, string dragButton, string dragToButton, bool defaultDragLeft = true)
        {
            DragTo(dragButton,
                () =>
                {
                    // A label lookup that throws leaves the target null, so that attempt is
                    // skipped.
                    TryGetButtonElement(dragToButton, GetPagePanelPageModePage(getPagePanelElement()), out var buttonElement);
                    return buttonElement;
                },
                defaultDragLeft);
        }

        /// <summary>
        /// Grabs the specified button and drags it left or right to the specific page given a specific button label as a location. If the fourth parameter is true, drags it to the left otherwise drags it to the right
        /// </summary>
        /// <param name="targetPageLabel">The label or name of the page to drag the button to </param>
        /// <param name="dragButton">This is the button to drag. Cannot currently drag empty buttons or stacks </param>
        /// <param name="dragToButton">This defines the specific button to drag on top of. This only works for label based button dragging. Returns the first label that best matches the one given</param>
        /// <param name="defaultDragLeft">This determines if dragging is to the left or the right as default. This only matters for when there is overflow. I.E. The left arrow button switches to the right arrow if there is no room to drag the button to the left. Defaults to the left and defaults placing on first empty spot if true</param>
        public void DragButtons(string targetPageLabel, string dragButton, string dragToButton, bool defaultDragLeft = true)
        {
            DragButtons(GetPagePanelElementGetter(targetPageLabel), dragButton, dragToButton, defaultDragLeft);
        }

        /// <summary>
        /// Grabs the specified button and drags it left or right to the specific page given a specific button label as a location. If the fourth parameter is true, drags it to the left otherwise drags it to the right
        /// </summary>
        /// <param name="targetPageNumber">The number of the page to drag the button to </param>
        /// <param name="dragButton">This is the button to drag. Cannot currently drag empty buttons or stacks </param>
        /// <param name="dragToButton">This defines the specific button to drag on top of. This only works for label based button dragging. Returns the first label that best matches the one given</param>
        /// <param name="defaultDragLeft">This determines if dragging is to the left or the right as default. This only matters for when there is overflow. I.E. The left arrow button switches to the right arrow if there is no room to drag the button to the left. Defaults to the left and defaults placing on first empty spot if true</param>
        public void DragButtons(int targetPageNumber, string dragButton, string dragToButton, bool defaultDragLeft = true)
        {
            DragButtons(GetPagePanelElementGetter(targetPageNumber), dragButton, dragToButton, defaultDragLeft);
        }

        /// <summary>
        /// Grabs the specified button and drags it in the visible stack mode of the trader button pad to the location of the label given
        /// </summary>
        /// <param name="dragButton">This is the button to drag. Cannot currently drag empty buttons or stacks </param>
        /// <param name="dragToButton">This defines the specific button to drag on top of. This only works for label based button dragging. Returns the first label that best matches the one given</param>
        public void DragButtonsInView(string dragButton, string dragToButton)
        {
            if (!IsInEditMode)
                throw new Exception("Cannot Drag button to another location when not in edit mode.");

            IDraggableButtonElement element = GetTraderButtonButton(dragToButton);
            IDraggableButtonElement button = GetTraderButtonButton(dragButton);
            // Both buttons must already be on screen; this drag does no scrolling.
            if (!button.Displayed || !element.Displayed)
                throw new Exception($"button {(button.Displayed ? dragToButton : dragButton)} not on screen");

            button.DragAndDrop(element);
        }

        /// <summary>
        /// Checks to see if the delete button is enabled. If it is, clicks it and then clicks continue on the prompted dialog.
        /// </summary>
        public void DeleteSelectedButtons(bool cancelCdtLineDelete = false)
        {
            // Outside edit mode nothing happens and nothing is thrown.
            if (IsInEditMode)
            {
                IButtonElement deleteTraderButtonButton = GetDeleteSelectedTraderButtonButton();
                if (deleteTraderButtonButton.Enabled)
                {
                    deleteTraderButtonButton.Click();
                    TraderWindowPage windowPage = new TraderWindowPage(WindowElement);
                    if (windowPage.IsMessageDialogShown())
                    {
                        IMessageDialogPage messageDialogPage = windowPage.GetMessageDialogPage();
                        if (cancelCdtLineDelete)
                        {
                            // Cancel backs out of the deletion; Continue confirms it.
                            messageDialogPage.Cancel();
                        }
                        else
                        {
                            messageDialogPage.Continue();
                        }
                    }
                }
                else
                    throw new Exception("Delete but is not enabled, you need to select at least one button");
            }
        }

        /// <summary>
        /// This function will return the button specified from index
        /// </summary>
        /// <param name="index">The index of the button. Returns the button at the specified index in the suppossed list</param>
        /// <returns>The button with the specified index</returns>
        public ITraderButtonPage GetButton(int index)
        {
            List<IButtonElement> traderButtonList = GetTraderButtonList().GetItems();
            // Counts empty slots too, unlike GetTraderButtons.
            if (index >= 0 && traderButtonList.Count > index)
                return GetTraderButtonPage(traderButtonList.ElementAt(index));

            throw new Exception($"Index {index} invalid");
        }

        public ITraderButtonPage GetButton(string label)
        {
            return GetTraderButtonPage(GetTraderButtonButton(label));
        }

        public ITraderButtonPage FindButton(int index)
        {
            // A null label matches any button, so this is the index-th slot of the first page that
            // has one.
            return FindButton(null, index);
        }

        public ITraderButtonPage FindButton(string label)
        {
            return FindButton(label, 0);
        }

        public ITraderButtonPage FindFirstButton(Func<ITraderButtonPage, bool> predicate)
        {
            // Includes empty slots; returns null when none matches.
            return GetTraderButtonList().GetItems()
                .Select(GetTraderButtonPage)
                .FirstOrDefault(predicate);
        }

        public List<ITraderButtonPage> FindAllButtons(Func<ITraderButtonPage, bool> predicate)
        {
            // Only non-empty buttons are tested.
            return GetTraderButtons()
                .Where(predicate)
                .ToList();
        }

        public ITraderButtonPage FindButton(string label, int index)
        {
            IButtonElement buttonElement;
            string pageLabel;
         
            // In flex view only the flex panel is searched, and neither favorites nor page cycling
            // is used.
            if (IsFlexView)
            {
                if (!TryGetButtonElement(index, GetPagePanelFlexModePage(GetFlexPagePanel()), out buttonElement, label) || buttonElement == null)
                    throw new Exception($"Could not find button labelled \"{label}\" or at index [{index}]");

                return GetTraderButtonPage(buttonElement);
            }

            // Search the favorites page first
            if (TryGetButtonElement(index, GetPagePanelPageModePage(GetFavoritesPagePanel()), out buttonElement, label)
                && buttonElement != null)
            {
                return GetTraderButtonPage(buttonElement);
            }

            PagesPanelPageBase pagesPanelPage = GetPagesPanelPageBase(GetPagesPanel());
            PagePanelPageModePage firstPage = GetPagePanelPageModePage(pagesPanelPage.GetFirstPage());
            string firstPageLabel = firstPage.Label;
            // Pages are cycled with the next-page button until the first visible page's label
            // comes back around to the starting label, so each page is searched once before giving
            // up.
            do
            {
                if (TryGetButtonElement(index, firstPage, out buttonElement, label) && buttonElement != null)
                {
                    return GetTraderButtonPage(buttonElement);
                }

                // Each miss advances the pad by one page, so on return or throw the pad may be
                // left on a different page than it started on.
                GetNextPageButton().Click();
                firstPage = GetPagePanelPageModePage(pagesPanelPage.GetFirstPage());
                pageLabel = firstPage.Label;
            } while (!(pageLabel.Equals(firstPageLabel)));

            throw new Exception($"Could not find button labelled \"{label}\" or at index [{index}]");
        }

        /// <summary>
        /// The second parameter is never used; the page is always taken from the getter. Returns
        /// null when the page has no empty slot.
        /// </summary>
        private ITraderButtonPage FindFirstEmptyButtonInPage(Func<IElement> getPagePanelElement, PagePanelPageModePage pagePanelPageModePage = null)
        {
            return GetPagePanelPageModePage(getPagePanelElement())
                    .GetTraderButtonList().GetItems()
                    .Select(GetTraderButtonPage)
                    .FirstOrDefault(b => b.IsEmpty);
        }

        private ITraderButtonPage FindFirstEmptyButtonInPage(string pageLabel, PagePanelPageModePage pagePanelPageModePage = null)
        {
            Func<IElement> pagePanelElementGetter = GetPagePanelElementGetter(pageLabel);
            return FindFirstEmptyButtonInPage(pagePanelElementGetter, pagePanelPageModePage);
        }

        private ITraderButtonPage FindFirstEmptyButtonInPage(int pageNumber, PagePanelPageModePage pagePanelPageModePage = null)
        {
            Func<IElement> pagePanelElementGetter = GetPagePanelElementGetter(pageNumber);
            return FindFirstEmptyButtonInPage(pagePanelElementGetter, pagePanelPageModePage);
        }

        private ITraderButtonPage FindButtonInPage(int index, Func<IElement> getPagePanelElement, string pageDescription)
        {
            if (!TryGetButtonElement(index, GetPagePanelPageModePage(getPagePanelElement()), out var buttonElement) || buttonElement == null)
                throw new Exception($"Could not find button at index {index} in page {pageDescription}");

            return GetTraderButtonPage(buttonElement);
        }

        public ITraderButtonPage FindButtonInPage(int index, string pageLabel)
        {
            return FindButtonInPage(index, GetPagePanelElementGetter(pageLabel), pageLabel);
        }

        public ITraderButtonPage FindButtonInPage(int index, int pageNumber)
        {
            return FindButtonInPage(index, GetPagePanelElementGetter(pageNumber), $"{pageNumber}");
        }

        private ITraderButtonPage FindButtonInPage(string label, Func<IElement> getPagePanelElement, string pageDescription)
        {
            if (TryGetButtonElement(label, GetPagePanelPageModePage(getPagePanelElement()), out var buttonElement) && buttonElement != null)
                return GetTraderButtonPage(buttonElement);

            throw new Exception("Could not find button " + label + " in page " + pageDescription);
        }

        public ITraderButtonPage FindButtonInPage(string label, string pageLabel)
        {
            return FindButtonInPage(label, GetPagePanelElementGetter(pageLabel), pageLabel);
        }

        public ITraderButtonPage FindButtonInPage(string label, int pageNumber)
        {
            return FindButtonInPage(label, GetPagePanelElementGetter(pageNumber), $"{pageNumber}");
        }

        private List<ITraderButtonPage> FindButtonsInPage(Func<ITraderButtonPage, bool> predicate, Func<IElement> getPagePanelElement)
        {
            return GetPagePanelPageModePage(getPagePanelElement())
                .GetTraderButtonList()
                .GetItems()
                .Select(GetTraderButtonPage)
                .Where(predicate)
                .ToList();
        }

        public List<ITraderButtonPage> FindButtonsInPage(Func<ITraderButtonPage, bool> predicate, string pageLabel)
        {
            Func<IElement> pagePanelElementGetter = GetPagePanelElementGetter(pageLabel);
            return FindButtonsInPage(predicate, pagePanelElementGetter);
        }

        public List<ITraderButtonPage> FindButtonsInPage(Func<ITraderButtonPage, bool> predicate, int pageNumber)
        {
            Func<IElement> pagePanelElementGetter = GetPagePanelElementGetter(pageNumber);
            return FindButtonsInPage(predicate, pagePanelElementGetter);
        }

        public ITraderButtonPage FindButtonInFlexPage(int index)
        {
            // Flex and favorites lookups return null when nothing is found, rather than throwing.
            if (!TryGetButtonElement(index, GetPagePanelFlexModePage(GetFlexPagePanel()), out var buttonElement) || buttonElement == null)
                return null;

            return GetTraderButtonPage(buttonElement);
        }

        public ITraderButtonPage FindButtonInFlexPage(string label)
        {
            if (!TryGetButtonElement(label, GetPagePanelFlexModePage(GetFlexPagePanel()), out var buttonElement) || buttonElement == null)
                return null;

            return GetTraderButtonPage(buttonElement);
        }

        public ITraderButtonPage FindButtonInFlexPage(string label, int index)
        {
            if (!TryGetButtonElement(index, GetPagePanelFlexModePage(GetFlexPagePanel()), out var buttonElement, label) || buttonElement == null)
                return null;

            return GetTraderButtonPage(buttonElement);
        }

        public ITraderButtonPage FindButtonInFavoritesPage(int index)
        {
            if (!TryGetButtonElement(index, GetPagePanelPageModePage(GetFavoritesPagePanel()), out var buttonElement) || buttonElement == null)
                return null;

            return GetTraderButtonPage(buttonElement);
        }

        public ITraderButtonPage FindButtonInFavoritesPage(string label)
        {
            // This overload throws when the label is missing, unlike its siblings.
            return FindButtonInPage(label, GetFavoritesPagePanel, "Favorites");
        }

        public ITraderButtonPage FindButtonInFavoritesPage(string label, int index)
        {
            if (!TryGetButtonElement(index, GetPagePanelPageModePage(GetFavoritesPagePanel()), out var buttonElement, label) || buttonElement == null)
                return null;

            return GetTraderButtonPage(buttonElement);
        }

        public List<ITraderButtonPage> FindButtonsInFavoritesPage(Func<ITraderButtonPage, bool> predicate)
        {
            return FindButtonsInPage(predicate, GetFavoritesPagePanel);
        }

        private bool IsPageEmpty(Func<IElement> getPagePanelElement)
        {
            // A page with no slots at all also counts as empty.
            return GetPagePanelPageModePage(getPagePanelElement())
                    .GetTraderButtonList().GetItems()
                    .Select(GetTraderButtonPage)
                    .All(b => b.IsEmpty);
        }

        /// <summary>
        /// Determines if the page has any buttons assigned
        /// </summary>
        /// <param name="pageLabel">The label or name of the page</param>
        public bool IsPageEmpty(string pageLabel)
        {
            return IsPageEmpty(GetPagePanelElementGetter(pageLabel));
        }

        /// <summary>
        /// Determines if the page has any buttons assigned
        /// </summary>
        /// <param name="pageNumber">The number of the page</param>
        /// <returns>This returns true if all buttons assigned to that page are empty</returns>
        public bool IsPageEmpty(int pageNumber)
        {
            return IsPageEmpty(GetPagePanelElementGetter(pageNumber));
        }

        /// <summary>
        /// Requires being in edit mode to call this function. Adds a new page by clicking the corresponding button. Will do nothing if it is disabled
        /// </summary>
        public void AddPage()
        {
            // A disabled add button is clicked anyway and does nothing.
            if (!IsInEditMode)
                throw new Exception("Cannot add a page when not in edit mode.");

            GetAddPageButton().Click();
        }

        private void AddButton(string buttonToAdd, Func<IElement> getPagePanelElement, string pageDescription,
            int? index = null, string pageForLineAppearance = null, bool saveAndExit = false)
        {
            if (!IsInEditMode)
                throw new Exception("Cannot add a button when not in edit mode.");
            // Without an index the first empty slot is used; with one, that slot must exist or
            // FindButtonInPage throws.
            ITraderButtonPage button = index == null
                ? FindFirstEmptyButtonInPage(getPagePanelElement)
                : FindButtonInPage(index.Value, getPagePanelElement, pageDescription);
            // Also rejects a null result from the empty-slot search and empty slots that are not
            // editable.
            if (button?.IsEmpty != true || !(button is EditableEmptyTraderButtonPage emptyButtonPage))
                throw new Exception($"Cannot add button to page {pageDescription} because empty button is not editable. Index {index}");

            ITraderEmptyContextPanelPage panelPage = emptyButtonPage.OpenContextMenu();
            if (panelPage == null)
                throw new Exception($"Cannot find button selection element for empty button on page {pageDescription}. Index : {index}");

            // Picks the first match for the name in the context panel.
            panelPage.SelectButton(buttonToAdd, 0);
            // Remaining line appearances are placed only when a target page is given.
            if (pageForLineAppearance != null)
                panelPage.AddRemainingLineApperancesToPage(pageForLineAppearance);

            if (saveAndExit)
                ExitEditMode(true);
        }

        /// <summary>
        /// Requires being in edit mode to call this function. Adds a specific button to the page label of choice.
        /// </summary>
        /// <param name="buttonToAdd">This is the name of the button to add. Will not add empty button.</param>
        /// <param name="pageLabel">This is the name of the page to add to. Must specify page first.</param>
        /// <param name="index">The index of the empty button to start adding to</param>
        /// <param name="pageForLineAppearance"> the page that the line appearance buttons will go to.</param>
        /// <param name="saveAndExit">Saves page changes and exits edit mode</param>
        public void AddButton(string buttonToAdd, string pageLabel, int? index = null, string pageForLineAppearance = null, bool saveAndExit = false)
        {
            AddButton(buttonToAdd, GetPagePanelElementGetter(pageLabel), pageLabel, index, pageForLineAppearance, saveAndExit);
        }

        /// <summary>
        /// Requires being in edit mode to call this function. Adds a specific button to the page label of choice.
        /// </summary>
        /// <param name="buttonToAdd">This is the name of the button to add. Will not add empty button.</param>
        /// <param name="pageNumber">This is the page index (number). Page with label Page 1 is the first page (number 1). If number is two then Page 2 is the button page to add to</param>
        /// <param name="index">The index of the empty button to start adding to</param>
        /// <param name="pageForLineAppearance"> the page that the line appearance buttons will go to.</param>
        public void AddButton(string buttonToAdd, int pageNumber, int? index = null, string pageForLineAppearance = null, bool saveAndExit = false)
        {
            AddButton(buttonToAdd, GetPagePanelElementGetter(pageNumber), $"{pageNumber}", index, pageForLineAppearance, saveAndExit);
        }

        private void DeletePage(Func<IElement> getPagePanelElement)
        {
            if (!IsInEditMode)
                throw new Exception("Cannot delete a page when not in edit mode.");

            PagePanelPageModePage pagePanelPageModePage = GetPagePanelPageModePage(getPagePanelElement());
            PageTitlePageBase pageTitlePageBase = GetPageTitlePageBase(pagePanelPageModePage.GetPageTitle());
            // Clicks delete only; any confirmation dialog is left for the caller.
            pageTitlePageBase.GetDeletePageButton().Click();
        }

        /// <summary>
        /// Deletes the page with the specified label
        /// </summary>
        /// <param name="pageLabel">The label or name of the page to delete</param>
        public void DeletePage(string pageLabel)
        {
            DeletePage(GetPagePanelElementGetter(pageLabel));
        }

        /// <summary>
        /// Deletes the page with the specified number
        /// </summary>
        /// <param name="pageNumber">The number of the page to delete</param>
        public void DeletePage(int pageNumber)
        {
            DeletePage(GetPagePanelElementGetter(pageNumber));
        }

        public ITraderButtonSettingsPage GetAdvancedSettings()
        {
            return GetAdvancedSettingsPage();
        }

        public List<PagePanelPageModePage> GetPages()
        {
            return GetPagePanelsElementList().GetItems().Select(GetPagePanelPageModePage).ToList();
        }

        public IPagePanelPage GetFavoritesPage()
        {
            return GetPagePanelPageModePage(GetFavoritesPagePanel());
        }

        private IPagePanelPage GetPage(Func<IElement> getPagePanelElement)
        {
            return GetPagePanelPageModePage(getPagePanelElement());
        }

        public IPagePanelPage GetPage(string pageLabel)
        {
            Func<IElement> pagePanelElementGetter = GetPagePanelElementGetter(pageLabel);
            return GetPage(pagePanelElementGetter);
        }

        public IPagePanelPage GetPage(int pageNumber)
        {
            Func<IElement> pagePanelElementGetter = GetPagePanelElementGetter(pageNumber);
            return GetPage(pagePanelElementGetter);
        }

        public IPagePanelPage GetFlexPage()
        {
            return GetPagePanelFlexModePage(GetFlexPagePanel());
        }

        private ITraderButtonSettingsPage GetAdvancedSettingsPage()
        {
            TraderButtonSettingsPageBase settingsBase = GetTraderButtonSettingsPageBase();
            return settingsBase.GetAdvancedSettingsPage();
        }

        private static bool TryGetButtonElement(string buttonLabel, PagePanelPageBase pagePanel, out IButtonElement buttonElement)
        {
            try
            {
                buttonElement = pagePanel.GetTraderButtonButton(buttonLabel);
            }
            catch
            {
                buttonElement = null;
                return false;
            }

            return true;
        }

        private static bool TryGetButtonElement(int index, PagePanelPageBase pagePanel, out IButtonElement buttonElement, string filterLabel = null)
        {
            try
            {
                var buttonList = pagePanel.GetTraderButtonList()
                    .GetItems()
                    .Where(be => string.IsNullOrEmpty(filterLabel) || string.Equals(be.Name, filterLabel, StringComparison.InvariantCultureIgnoreCase))
                    .ToList();
                if (index >= 0 && buttonList.Count > index)
                {
                    buttonElement = buttonList.ElementAt(index);
                    return true;
                }
                buttonElement = null;
                return false;
            }
            catch
            {
                buttonElement = null;
                return false;
            }
        }

        private ITraderButtonPage GetTraderButtonPage(IElement element)
        {
            TraderButtonPageBase traderButtonPageBase = GetTraderButtonPageBase(element);

            // Builds the page object matching the button's reported type; an unlisted type throws
            // ArgumentOutOfRangeException, which also breaks any list built through it.
            switch (traderButtonPageBase.Type.ToTraderButtonType())
            {
                case TraderButtonType.AudioBroadcast:
                    return new AudioBroadcastTraderButtonPage(WindowElement, element);
                case TraderButtonType.CdtLineAppearance:
                    return new CdtLineAppearanceTraderButtonPage(WindowElement, element);
                case TraderButtonType.CdtSpeedDial:
                    return new CdtSpeedDialTraderButtonPage(WindowElement, element);
                case TraderButtonType.CdtBoxOn:
                    return new CdtBoxOnTraderButtonPage(WindowElement, element);
                case TraderButtonType.Empty:
                    return new EmptyTraderButtonPage(WindowElement, element);
                case TraderButtonType.EmptyFloat:
                    return new EmptyFloatTraderButtonPage(WindowElement, element);
                case TraderButtonType.Group:
                    return new GroupTraderButtonPage(WindowElement, element);
                case TraderButtonType.Hoot:
                    return new HootTraderButtonPage(WindowElement, element);
                case TraderButtonType.Intercom:
                    return new IntercomTraderButtonPage(WindowElement, element);
                case TraderButtonType.SipDynamicIntercomSpeedDial:
                    return new SipDynamicIntercomTraderButtonPage(WindowElement, element);
                case TraderButtonType.NonMultiCastHoot:
                    return new NonMulticastHootTraderButtonPage(WindowElement, element);
                case TraderButtonType.PbxLineAppearance:
                    return new PbxLineAppearanceTraderButtonPage(WindowElement, element);
                case TraderButtonType.PbxSpeedDial:
                    return new PbxSpeedDialTraderButtonPage(WindowElement, element);
                case TraderButtonType.Pending:
                    return new PendingTraderButtonPage(WindowElement, element);
                case TraderButtonType.RingDown:
                    return new RingDownTraderButtonPage(WindowElement, element);
                case TraderButtonType.ShoutDown:
                    return new ShoutDownTraderButtonPage(WindowElement, element);
                case TraderButtonType.TvAudio:
                    return new TvAudioTraderButtonPage(WindowElement, element);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Lazy: each element is typed only when enumerated, and empty slots are skipped.
        /// </summary>
        private IEnumerable<ITraderButtonPage> ToNonEmptyTraderButtonPageList(IEnumerable<IElement> elementList)
        {
            foreach (IElement element in elementList)
            {
                ITraderButtonPage traderButtonPage = GetTraderButtonPage(element);
                if (!traderButtonPage.IsEmpty)
                    yield return traderButtonPage;
            }
        }

        /// <summary>
        /// Keeps empty slots, so indices match positions among buttons with the label.
        /// </summary>
        private IEnumerable<ITraderButtonPage> ToTraderButtonPageList(IEnumerable<IElement> elementList)
        {
            foreach (IElement element in elementList)
            {
                ITraderButtonPage traderButtonPage = GetTraderButtonPage(element);
                yield return traderButtonPage;
            }
        }

        /// <summary>
        /// Determines if the add page button is enabled or not
        /// </summary>
        /// <returns>This returns true if the add page button is enabled</returns>
        public bool IsAddPageButtonEnabled()
        {
            return GetAddPageButton().Enabled;
        }

        private bool IsDeletePageEnabled(Func<IElement> getPagePanelElement)
        {
            return GetPageTitlePageBase(GetPagePanelPageModePage(getPagePanelElement()).GetPageTitle()).GetDeletePageButton().Enabled;
        }

        /// <summary>
        /// Determines if the delete page button is enabled or not. You must be on or request information from the page that was described in the parameter.
        /// </summary>
        /// <param name="pageLabel">The page label you want to check see if it is enabled.</param>
        /// <returns>This returns true if the delete page button is enabled from that page</returns>
        public bool IsDeletePageEnabled(string pageLabel)
        {
            return IsDeletePageEnabled(GetPagePanelElementGetter(pageLabel));
        }

        /// <summary>
        /// Determines if the delete page button is enabled or not. You must be on or request information from the page that was described in the parameter.
        /// </summary>
        /// <param name="pageNumber">The page number you want to check see if it is enabled in relation to the actual page number and not the page index.</param>
        /// <returns>This returns true if the delete page button is enabled from that page</returns>
        public bool IsDeletePageEnabled(int pageNumber)
        {
            // Resolves by number directly, the same as the int getter.
            return IsDeletePageEnabled(() => GetPagePanelElement(pageNumber));
        }

        private bool IsPageWithoutLabel(string pageLabel)
        {
            // Matches "Page N" forms: "Page 3" passes (length 6, "3" parses). Substring(5) skips
            // the separator at index 4 whatever it is.
            return pageLabel.Length >= 6 && pageLabel.StartsWith("Page") && int.TryParse(pageLabel.Substring(5), out _);
        }

        private static string PageName(int pageNumber)
        {
            return $"Page {pageNumber}";
        }

        private Func<IElement> GetPagePanelElementGetter(string pageLabel)
        {
            int pageNumber;
            // A label that is not "Page N" is looked up by name, except "favorites" in any case,
            // which maps to the favorites panel.
            if (!IsPageWithoutLabel(pageLabel) || !TryParsePageNumber(pageLabel, out pageNumber))
                return pageLabel.Equals("favorites", StringComparison.InvariantCultureIgnoreCase)
                    ? (Func<IElement>)GetFavoritesPagePanel
                    : () => GetPagePanelElement(pageLabel);

            // "Page N" labels are resolved by number, so a page renamed to something else is found
            // by its label and an unrenamed one by its number.
            return () => GetPagePanelElement(pageNumber);
        }

        private Func<IElement> GetPagePanelElementGetter(int pageNumber)
        {
            return () => GetPagePanelElement(pageNumber);
        }

        public IFunctionButtonPage GetFunctionButtonPage(FunctionButton functionButton)
        {
            return new FunctionButtonPage(WindowElement, GetFunctionButtonElement(functionButton));
        }
    }
}
