/*
 * Content page for a ring down call well; GetData returns its label, content and receive call
 * state under the lowercase keys label, content and receivecallstate.
 */
using System.Collections.Generic;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class RingDownCallWellPage : CallWellContentPage, IRingDownCallWellPage
    {
        public RingDownCallWellPage(IWindowElement windowElement, IElement element) : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                { "label", Label },
                { "content", Content },
                { "receivecallstate", ReceiveCallState }
            };
        }
    }
}
