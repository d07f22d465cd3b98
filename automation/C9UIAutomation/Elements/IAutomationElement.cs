/*
 * Describes a wrapper around a UI Automation AutomationElement. Its getters mirror the standard UI
 * Automation properties. Its methods search below the element by Locator, wait for a match up to a
 * timeout, read the clickable point and runtime id, or give the element focus.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public interface IAutomationElement
    {
        /// <summary>
        /// Settable and may be null; SliderElement throws from Value and SetValue when it is null.
        /// </summary>
        AutomationElement AutomationElement { get; set; }

        string AcceleratorKey { get; }

        string AccessKey { get; }

        string AutomationId { get; }

        Rectangle BoundingRectangle { get; }

        string ClassName { get; }

        Point ClickablePoint { get; }

        ControlType ControlType { get; }

        string FrameworkId { get; }

        bool HasKeyboardFocus { get; }

        string HelpText { get; }

        bool IsContentElement { get; }

        bool IsControlElement { get; }

        bool IsEnabled { get; }

        bool IsKeyboardFocusable { get; }

        bool IsOffScreen { get; }

        bool IsPassword { get; }

        bool IsRequiredForForm { get; }

        string ItemStatus { get; }

        string ItemType { get; }

        AutomationElement LabeledBy { get; }

        string LocalizedControlType { get; }

        string Name { get; }

        int NativeWindowHandle { get; }

        OrientationType Orientation { get; }

        int PositionInSet { get; }

        int ProcessId { get; }

        int[] RuntimeId { get; }

        int SizeOfSet { get; }

        AutomationElement FindElement(Locator locator);

        IEnumerable<AutomationElement> FindElements(Locator locator);

        /// <summary>
        /// Try forms report success as a bool and hand the match back through the out parameter.
        /// </summary>
        bool TryFindElement(Locator locator, out AutomationElement element);

        /// <summary>
        /// Both wait methods default to Element.DEFAULT_TIMEOUT_MILLISECONDS.
        /// </summary>
        AutomationElement WaitForElement(Locator locator, int timeoutMilliseconds = Element.DEFAULT_TIMEOUT_MILLISECONDS);

        bool TryWaitForElement(Locator locator, out AutomationElement element, int timeoutMilliseconds = Element.DEFAULT_TIMEOUT_MILLISECONDS);

        AutomationElement FindChildElement(Locator locator);

        /// <summary>
        /// The list elements gather their items through FindChildElements with their item locator.
        /// </summary>
        IEnumerable<AutomationElement> FindChildElements(Locator locator);

        bool TryFindChildElement(Locator locator, out AutomationElement element);

        AutomationElement FindRecursiveChildElement(params Locator[] locators);

        /// <summary>
        /// It compares against an IElement, not an object, so it is an overload and not an override
        /// of object.Equals.
        /// </summary>
        bool Equals(IElement element);

        Point GetClickablePoint();

        bool TryGetClickablePoint(out Point point);

        int[] GetRuntimeId();

        void SetFocus();
    }
}
