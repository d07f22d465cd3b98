/*
 * A call-well popup that reports its CallWellPopupType and can be closed.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface ICallWellPopupPage : IPageBase
    {
        CallWellPopupType PopupType { get; }
        void Close();
    }
}
