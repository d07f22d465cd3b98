/*
 * Declares an empty public page base holding nothing beyond a parameterless constructor.
 */
using System.Windows.Automation;
using C9UIAutomation.Elements;
using Automation = System.Windows.Automation;

namespace C9UIAutomation.PageObjects
{
    public class DesktopPageBase
    {
        public DesktopPageBase()
        {

        }
    }
}
