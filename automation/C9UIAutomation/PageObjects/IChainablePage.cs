/*
 * The base contract for a page in a chain of pages: each page reports its ChainablePageType and
 * can be closed.
 */
using DrameNix.Common.Automation;

namespace C9UIAutomation.PageObjects
{
    public interface IChainablePage 
    {
        ChainablePageType Type { get; }
        void Close();
    }
}
