/*
 * Content page for a shout down call well; GetData returns its label and content under the keys
 * label and content, with no receive call state.
 */
using System.Collections.Generic;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ShoutDownCallWellPage : CallWellContentPage, IShoutDownCallWellPage
    {
        public ShoutDownCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                { "label", Label },
                { "content", Content }
            };
        }
    }
}
