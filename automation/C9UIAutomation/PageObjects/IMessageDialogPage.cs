/*
 * Models a general message dialog: its DialogType and title, plain, multi-line and
 * DeleteCdtMessage reads, and one method per dialog button, from Ok and Cancel to Now, Later and
 * Leave.
 */
using DrameNix.Common.Events;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IMessageDialogPage
    {
        DialogType Type { get; }
        string Title { get; }

        /// <summary>
        /// Title is also exposed as a property; GetTitle is the method form of the same read.
        /// </summary>
        string GetTitle();
        string GetMessage();

        /// <summary>
        /// Multi-line content comes back as an IEnumerable of MultiLineMessage, separate from the
        /// single string that GetMessage returns.
        /// </summary>
        IEnumerable<MultiLineMessage> GetMultiLineMessages();
        DeleteCdtMessage GetDeleteCdtMessage();

        void Close();
        void Cancel();
        void Ok();
        void Shutdown();
        void Yes();
        void No();
        void ClearOnThisPage();
        void ClearOnAllPages();
        void Reload();
        void Dismiss();
        void Now();
        void Later();
        void Exit();
        void Clear();
        void Leave();
        void Remove();
        void Delete();
        void Continue();
    }
}
