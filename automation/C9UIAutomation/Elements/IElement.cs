using System.Linq;

using System.Windows.Automation;
using System.Drawing;

using C9UIAutomation;
using C9Automation;


namespace C9UIAutomation.Elements
{
    /// <summary>
    /// All automation elements are implementing the IElement Interface
    /// </summary>
    public interface IElement : IAutomationElement
    {
        /// <summary>
        /// Gets, Sets the InputMode for the automation element.
        /// </summary>
        InputMode InputMode { get; set; }

        /// <summary>
        /// Gets the BoundingRect for the automation element.
        /// </summary>
        Rectangle BoundingRect { get; }

        /// <summary>
        /// Gets the CenterPoint.
        /// </summary>
        Point CenterPoint { get; }

        /// <summary>
        /// Gets, Sets the Locator property of the automation element.
        /// </summary>
        Locator Locator { get; set; }

        /// <summary>
        /// Gets, Sets the time out in milliseconds to wait before automation element to behave as required.
        /// </summary>
        int TimeOutMilliseconds { get; set; }

        /// <summary>
        /// Indicates whether the element is displayed on  the screen
        /// </summary>
        bool Displayed { get; }

        /// <summary>
        /// Moves the mouse pointer to the current element
        /// </summary>
        void MoveToElement();

        /// <summary>
        /// Performs a mouse click on the current element offset by the specified x and y coordinates. 
        /// Offsets are relative from the top-left corner of the element.
        /// </summary>
        /// <param name="offsetX">Offset from the left edge of the control.</param>
        /// <param name="offsetY">Offset from the top edge of the control.</param>
        void ClickByOffset(int offsetX, int offsetY);
    }
}
