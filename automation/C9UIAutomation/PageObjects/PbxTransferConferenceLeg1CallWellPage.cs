/*
 * Content page for this call well kind; GetData reports only the label under the key "label",
 * while the ring down and shout down pages also add content.
 */
using System.Collections.Generic;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class PbxTransferConferenceLeg1CallWellPage : CallWellContentPage, IPbxTransferConferenceLeg1CallWellPage
    {
        public PbxTransferConferenceLeg1CallWellPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }

        public override Dictionary<string, string> GetData()
        {
            return new Dictionary<string, string>
            {
                { "label", Label }
            };
        }
    }
}
