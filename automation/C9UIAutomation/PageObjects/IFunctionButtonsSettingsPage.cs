/*
 * Function-button settings keyed by FunctionButton. Each button has a list of function names, a
 * selected function and a focus-mode volume. The setters chain, and SetSelectedFunction takes a
 * MappedFunctionKey rather than one of the name strings that the getters return.
 */
using DrameNix.Common.Automation;
using DrameNix.Common.FunctionKeys;
using C9UIAutomation.Elements;
using System.Collections.Generic;

namespace C9UIAutomation.PageObjects
{
    public interface IFunctionButtonsSettingsPage : IPageBase
    {
        void Close();
        IEnumerable<string> GetFunctionList(FunctionButton functionButton);
        string GetSelectedFunction(FunctionButton functionButton);
        IFunctionButtonsSettingsPage SetSelectedFunction(FunctionButton functionButton, MappedFunctionKey mappedFunctionKey);
        int GetFocusModeVolume(FunctionButton functionButton);
        IFunctionButtonsSettingsPage SetFocusModeVolume(FunctionButton functionButton, int value);
        /// <summary>
        /// Lets callers check, for one button, whether the focus-mode volume is enabled before
        /// calling SetFocusModeVolume.
        /// </summary>
        bool IsFocusModeVolumeEnabled(FunctionButton functionButton);
    }
}
