/*
 * Declares page objects for a neighbor search result and for a neighbor already selected. Both
 * read the name from a text element each time it is asked for. Select waits for the result element
 * to become enabled, clicks its button and then sleeps 200 ms. Remove waits the same way and
 * invokes the remove button. The interfaces live in PageObjects and the classes in
 * PageObjects.SettingsPages, and the classes have internal constructors, so only this assembly can
 * create them.
 */
using System.Threading;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public interface INeighborSearchResultsPage : IPageBase
    {
        string NeighborName { get; }
        string NeighborGroups { get; }
        void Select();
    }

    public interface INeighborSelectedSearchResultPage : IPageBase
    {
        string NeighborName { get; }
        void Remove();
    }
}

namespace C9UIAutomation.PageObjects.SettingsPages
{
    public class NeighborSearchResultPage : NeighborSearchResultPageBase, INeighborSearchResultsPage
    {
        public string NeighborName => GetNeighborNameText().Text;
        public string NeighborGroups => GetNeighborGroupsText().Text;
        

        internal NeighborSearchResultPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }
        public void Select()
        {
            Utils.WaitUntil(() => Element.IsEnabled, 5000);
            GetButton().Click();
            Thread.Sleep(200);
        }


    }

    public class NeighborSelectedSearchResultPage : NeighborSelectedSearchResultPageBase, INeighborSelectedSearchResultPage
    {
        public string NeighborName => GetNeighborNameText().Text;


        internal NeighborSelectedSearchResultPage(IWindowElement windowElement, IElement element)
            : base(windowElement, element)
        {
        }
        public void Remove()
        {
            Utils.WaitUntil(() => Element.IsEnabled, 5000);
            GetRemoveNeigborButton().Invoke();
        }
    }
}
