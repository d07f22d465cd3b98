/*
 * Page object for a target-group step, built on ChainablePage from the window alone, with no
 * members beyond its constructor.
 */
using System.Diagnostics.CodeAnalysis;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateButtonTargetGroupPageBase : ChainablePage
    {
        #region Constructors
        public CreateButtonTargetGroupPageBase(IWindowElement windowElement) : base(windowElement)
        {
        }
        #endregion
    }
}
