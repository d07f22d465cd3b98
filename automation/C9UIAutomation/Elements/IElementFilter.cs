/*
 * Holds a settable predicate over elements that decides whether an element matches.
 */
using System;

namespace C9UIAutomation.Elements
{
    public interface IElementFilter
    {
        Func<IElement, bool> Condition { get; set; }
    }
}
