/*
 * Load-data step of button creation, exposing only what its base type provides.
 */
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class CreateButtonLoadDataPage : CreateButtonLoadDataPageBase, ICreateButtonLoadDataPage
    {
        public CreateButtonLoadDataPage(IWindowElement windowElement) : base(windowElement)
        {
        }
    }
}
