/*
 * Text access for an element: the formatting attributes of its text, the document range, selection
 * support, selected and visible ranges, change-event subscription, and range lookup by child
 * element or screen point.
 */
using System.Windows.Automation;
using System.Windows.Automation.Text;
using System.Windows;

using System.Drawing;

namespace C9UIAutomation.Elements
{
    /// <summary>
    /// Text pattern access: each attribute property is the value of that attribute over the whole text.
    /// </summary>
    public interface IElementHasTextPattern
    {
        /// <summary>
        /// When an attribute varies across the text, the UI Automation text pattern returns this
        /// sentinel in place of a value, so compare attribute results with it before using them.
        /// </summary>
        object MixedAttributeValue { get; }
        object AnimationStyleAttribute { get; }
        object BackgroundColorAttribute { get; }
        object BulletStyleAttribute { get; }
        object CapStyleAttribute { get; }
        object CultureAttribute { get; }
        object FontNameAttribute { get; }
        object FontSizeAttribute { get; }
        object FontWeightAttribute { get; }
        object ForegroundColorAttribute { get; }
        object HorizontalTextAlignmentAttribute { get; }
        object IndentationFirstLineAttribute { get; }
        object IndentationLeadingAttribute { get; }
        object IndentationTrailingAttribute { get; }
        object IsHiddenAttribute { get; }
        object IsItalicAttribute { get; }
        object IsReadOnlyAttribute { get; }
        object IsSubscriptAttribute { get; }
        object IsSuperscriptAttribute { get; }
        object MarginBottomAttribute { get; }
        object MarginLeadingAttribute { get; }
        object MarginTopAttribute { get; }
        object MarginTrailingAttribute { get; }
        object OutlineStylesAttribute { get; }
        object OverlineColorAttribute { get; }
        object OverlineStyleAttribute { get; }
        object StrikethroughColorAttribute { get; }
        object StrikethroughStyleAttribute { get; }
        object TabsAttribute { get; }
        object TextFlowDirectionsAttribute { get; }
        object UnderlineColorAttribute { get; }
        object UnderlineStyleAttribute { get; }
        /// <summary>
        /// Range that covers all of the element's text, which a caller can narrow or walk to reach
        /// smaller ranges.
        /// </summary>
        TextPatternRange DocumentRange { get; }
        /// <summary>
        /// States whether the control allows no selection, a single one or several, which limits
        /// how many ranges GetTextSelection can return.
        /// </summary>
        SupportedTextSelection SupportedTextSelection { get; }

        /// <summary>
        /// Handlers receive the events the text pattern raises when the text or the text selection
        /// changes.
        /// </summary>
        void AddTextChangedEventHandler(AutomationEventHandler onTextChanged);
        void AddTextSelectionChangedEventHandler(AutomationEventHandler onTextSelectionChange);
        TextPatternRange[] GetTextSelection();
        TextPatternRange[] GetVisibleRanges();
        TextPatternRange RangeFromChild(AutomationElement childElement);
        /// <summary>
        /// Written fully qualified because both System.Windows and System.Drawing are imported; the
        /// point is System.Drawing's integer point in screen coordinates.
        /// </summary>
        TextPatternRange RangeFromPoint(System.Drawing.Point screenLocation);
    }
}
