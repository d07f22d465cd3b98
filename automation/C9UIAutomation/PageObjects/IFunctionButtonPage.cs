/*
 * One function button with its label, its FunctionState and its MappedFunctionKey. Press returns
 * the button, so calls chain.
 */
using DrameNix.Common.FunctionKeys;

namespace C9UIAutomation.PageObjects
{
    public interface IFunctionButtonPage : IPageBase
    {
        string Label { get; }
        FunctionState Status { get; }
        MappedFunctionKey MappedFunctionKey { get; }

        bool IsAssigned();
        IFunctionButtonPage Press();
    }
}
