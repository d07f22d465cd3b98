/*
 * Page object for a load-data step, built on ChainablePage from the window alone, with no members
 * beyond its constructor.
 */
using System.Diagnostics.CodeAnalysis;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateButtonLoadDataPageBase : ChainablePage
    {
        #region Constructors
        public CreateButtonLoadDataPageBase(IWindowElement windowElement) : base(windowElement)
        {
        }
        #endregion
    }
}
