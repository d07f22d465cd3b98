/*
 * Text value of an element, its read-only flag, and a setter.
 */
using System.Windows.Automation;
using System.Windows;


namespace C9UIAutomation.Elements
{
    public interface IElementHasValuePattern
    {
        bool IsReadOnly { get; }
        string Value { get; }
        void SetValue(string value);
    }
}
