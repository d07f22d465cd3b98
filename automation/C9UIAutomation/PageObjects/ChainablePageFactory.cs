/*
 * Builds a typed page object for the dialog's current step and checks that the step on screen
 * matches the requested interface. It reads the live step type once, then maps T to an expected
 * step and a constructor. Requesting IChainablePage returns a plain ChainablePage with no check,
 * and any other unknown T throws. A mismatch between the live and expected step also throws,
 * rather than returning a page for the wrong screen.
 */
using System;
using DrameNix.Common.Automation;
using C9UIAutomation.Elements;

namespace C9UIAutomation.PageObjects
{
    public static class ChainablePageFactory<T> where T : IChainablePage
    {
        public static T GetChainablePage(IWindowElement windowElement)
        {
            // Read once before the mapping, so the same value feeds both the unsupported-type
            // message and the mismatch check.
            var chainablePageType = new ChainablePage(windowElement).Type;
            ChainablePageType? expectedChainablePageType = null;
            Func<T> func = () => (T)(object)new ChainablePage(windowElement);

            if (typeof(T) == typeof(ICreateButtonCallTypePage))
            {
                expectedChainablePageType = ChainablePageType.ButtonCreationCallType;
                func = () => (T)(object)new CreateButtonCallTypePage(windowElement);
            }
            if (typeof(T) == typeof(ICreateButtonSelfGroupPage))
            {
                expectedChainablePageType = ChainablePageType.ButtonCreationSelfGroup;
                func = () => (T)(object)new CreateButtonSelfGroupPage(windowElement);
            }
            if (typeof(T) == typeof(ICreateButtonTargetGroupPage))
            {
                expectedChainablePageType = ChainablePageType.ButtonCreationTargetGroup;
                func = () => (T)(object)new CreateButtonTargetGroupPage(windowElement);
            }
            if (typeof(T) == typeof(ICreateButtonLoadDataPage))
            {
                expectedChainablePageType = ChainablePageType.ButtonCreationLoadData;
                func = () => (T)(object)new CreateButtonLoadDataPage(windowElement);
            }
            if (typeof(T) == typeof(ICreateButtonConfirmationPage))
            {
                expectedChainablePageType = ChainablePageType.ButtonCreationConfirmation;
                func = () => (T)(object)new CreateButtonConfirmationPage(windowElement);
            }
            // Handled apart from the others: it returns at once without comparing against the live
            // step. This is what lets Navigate poll whatever step is currently showing.
            if (typeof(T) == typeof(IChainablePage))
            {
                expectedChainablePageType = ChainablePageType.ChainablePage;
                return (T)(object)new ChainablePage(windowElement);
            }
            if (expectedChainablePageType == null)
            {
                throw new Exception($"Chainable page type {chainablePageType} is not supported");
            }

            // Example: requesting ICreateButtonConfirmationPage while the load-data step shows
            // throws, with both type names in the message.
            if (chainablePageType != expectedChainablePageType)
            {
                throw new Exception($"Chainable page is of type {chainablePageType} not {expectedChainablePageType}");
            }
            return func.Invoke();
        }
    }

}
