/*
 * Drives a dialog where a button label is typed, a page is picked from an autocomplete list, and
 * the dialog is then submitted or closed. Label and page setters return the same dialog object, so
 * calls can be chained before Submit. Each page-list call builds a new AutoCompleteTextBox around
 * a newly located element. It turns every list item into a CdtBoxOnAddButtonPage through
 * GetCdtBoxOnAddButtonPage and passes a predicate that matches on the item's label. No state is
 * kept between calls.
 */
using System;
using System.Collections.Generic;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;
using C9UIAutomation.PageObjects.Controls;

namespace C9UIAutomation.PageObjects
{
    public class CdtBoxOnAddButtonDialogPage : CdtBoxOnAddButtonDialogPageBase, ICdtBoxOnAddButtonDialogPage
    {
        public CdtBoxOnAddButtonDialogPage(IWindowElement windowElement) : base(windowElement)
        {
        }

        public ICdtBoxOnAddButtonDialogPage SetButtonLabel(string label)
        {
            GetButtonLabelTextBox().SetValue(label);
            return this;
        }

        public string GetButtonLabel()
        {
            return GetButtonLabelTextBox().Value;
        }

        /// <summary>
        /// Matches only items where IsLabelledPage is true and PageNumberedLabelToLabel equals
        /// pageLabel exactly, so an item whose label fails IsLabelledPage never matches this
        /// overload.
        /// </summary>
        public ICdtBoxOnAddButtonDialogPage SelectPage(string pageLabel)
        {
            GetPageAutocompleteTextBox().Select(GetCdtBoxOnAddButtonPage,
                page =>
                {
                    var label = page.GetPageLabel();
                    return label.IsLabelledPage()
                           && label.PageNumberedLabelToLabel() == pageLabel;
                });
            return this;
        }

        /// <summary>
        /// Matches on the number from PageNumberedLabelToNumber alone, with no IsLabelledPage
        /// check, so labelled and unlabelled items can both match.
        /// </summary>
        public ICdtBoxOnAddButtonDialogPage SelectPage(int pageNumber)
        {
            GetPageAutocompleteTextBox().Select(GetCdtBoxOnAddButtonPage,
                page =>
                {
                    var label = page.GetPageLabel();
                    return label.PageNumberedLabelToNumber() == pageNumber;
                });
            return this;
        }

        public IEnumerable<ICdtBoxOnAddButtonPage> GetPageList()
        {
            return GetPageAutocompleteTextBox().GetPageList(GetCdtBoxOnAddButtonPage);
        }

        /// <summary>
        /// Returns whatever text the autocomplete box holds, which can differ from any list item if
        /// the text was typed and not selected.
        /// </summary>
        public string GetSelectedPageLabel()
        {
            return GetPageAutocompleteTextBox().GetTextBoxElement().Value;
        }

        public void Submit()
        {
            var button = GetSubmitButton();
            // Polls the same button object every 100 ms for up to 10000 ms until it is displayed
            // and enabled, and throws if that does not happen in time.
            var result = Utils.IsTrueBeforeTimeOut(() => button != null && button.Displayed && button.Enabled, 10000, 100);
            if (!result)
            {
                throw new Exception("the submit button is not clickable");
            }

            button.Click();
        }

        public void Close()
        {
            GetCloseButton().Click();
        }
        
        private CdtBoxOnAddButtonPage GetCdtBoxOnAddButtonPage(IListBoxItemElement element)
        {
            return new CdtBoxOnAddButtonPage(WindowElement, element);
        }

        /// <summary>
        /// A fresh wrapper is created on every call around the element as it is located now.
        /// </summary>
        private AutoCompleteTextBox<CdtBoxOnAddButtonPage> GetPageAutocompleteTextBox()
        {
            return new AutoCompleteTextBox<CdtBoxOnAddButtonPage>(WindowElement,GetPageAutoCompleteTextBoxElement());
        }
    }
}
