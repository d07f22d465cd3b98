/*
 * A dialog that sets a button label and chooses a page for that button. SetButtonLabel and both
 * SelectPage overloads return the dialog, so calls chain before Submit or Close. A page can be
 * chosen by its label or by its number, and GetPageList returns the choices as
 * ICdtBoxOnAddButtonPage entries.
 */
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface ICdtBoxOnAddButtonDialogPage
    {
        ICdtBoxOnAddButtonDialogPage SetButtonLabel(string label);
        string GetButtonLabel(); 
        ICdtBoxOnAddButtonDialogPage SelectPage(string pageLabel);
        ICdtBoxOnAddButtonDialogPage SelectPage(int pageNumber);
        IEnumerable<ICdtBoxOnAddButtonPage> GetPageList();
        string GetSelectedPageLabel();
        void Submit();
        void Close();
    }
}
