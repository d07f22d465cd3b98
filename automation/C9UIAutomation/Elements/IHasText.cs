/*
 * Read-only display text of an element.
 */
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IHasText
    {
        string Text { get; }
    }
}
