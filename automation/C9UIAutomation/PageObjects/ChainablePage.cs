/*
 * Drives a multi-step dialog whose current step is reported by the ItemType of the chainable page
 * element. Previous and Next wrap a button click in a deferred action that first waits for the
 * button to be enabled. Navigate then runs that action and polls the window through the factory
 * until the reported step has changed, and only then builds the requested page type.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public class ChainablePage : ChainablePageBase, IChainablePage
    {
        public ChainablePage(IWindowElement windowElement) : base(windowElement) { }

        public ChainablePageType Type => GetChainablePageElement().ItemType.ToChainablePageType();

        public T Previous<T>() where T : IChainablePage
        {
            return Navigate<T>(ClickWhenEnabled(GetPreviousButton()));
        }

        public T Next<T>() where T : IChainablePage
        {
            return Navigate<T>(ClickWhenEnabled(GetNextButton()));
        }

        /// <summary>
        /// The click is returned as a deferred action so that Navigate can record the current step
        /// before anything is clicked. The enabled check runs only when the action is invoked, with
        /// 120000 and 100 as its timeout and polling values.
        /// </summary>
        public Action ClickWhenEnabled(IButtonElement button)
        {
            return () =>
            {
                if (!Utils.IsTrueBeforeTimeOut(() => button.Enabled, 120000, 100))
                {
                    throw new Exception("Button is not enabled");
                }
                button.Click();
            };
        }

        public void Close()
        {
            GetCloseButton().Click();
        }

        private T Navigate<T>(Action action) where T : IChainablePage
        {
            var currentType = Type;
            action.Invoke();
            if (Utils.IsTrueBeforeTimeOut(() =>
            {
                var page = ChainablePageFactory<IChainablePage>.GetChainablePage(WindowElement);
                var chainableType = page.Type;
                // A load-data step does not count as arriving, so polling continues past it until
                // some other step shows.
                return chainableType != currentType && chainableType != ChainablePageType.ButtonCreationLoadData;
            }, 3000, 100))
            {
                return ChainablePageFactory<T>.GetChainablePage(WindowElement);
            }
            throw new Exception($"Did not navigate to chainable page of type T");
        }
    }
}
