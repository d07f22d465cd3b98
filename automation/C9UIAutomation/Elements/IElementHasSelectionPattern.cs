/*
 * Selection access for a container: the raw selected automation elements, plus generic forms that
 * return the selection as a chosen IElement type.
 */
using System.Collections.Generic;

using System.Windows.Automation;
using System.Windows;

using C9UIAutomation;

namespace C9UIAutomation.Elements
{
    public interface IElementHasSelectionPattern
    {
        bool CanSelectMultiple { get; }
        bool IsSelectionRequired { get; }

        AutomationElement[] GetSelection();

        IEnumerable<T> GetSelectedElements<T>() where T : IElement;

        /// <summary>
        /// The Try forms return whether the lookup succeeded and pass the result out through the
        /// out parameter.
        /// </summary>
        bool TryGetSelectedElements<T>(out IEnumerable<T> elements) where T : IElement;

        T GetSelectedElement<T>() where T : IElement;

        bool TryGetSelectedElement<T>(out T element) where T : IElement;
    }
}
