using System.Windows.Automation;
using System.Windows.Automation.Text;
using System.Windows;

using System.Drawing;

namespace C9UIAutomation.Elements
{
    /// <summary>
    /// Text pattern access: each attribute property is a key for querying text ranges.
    /// </summary>
    public interface IElementHasTextPattern
    {
        /// <summary>
        /// Returned when a range mixes more than one value of an attribute.
        /// </summary>
        object MixedAttributeValue { get; }
        AutomationTextAttribute AnimationStyleAttribute { get; }
        AutomationTextAttribute BackgroundColorAttribute { get; }
        AutomationTextAttribute BulletStyleAttribute { get; }
        AutomationTextAttribute CapStyleAttribute { get; }
        AutomationTextAttribute CultureAttribute { get; }
        AutomationTextAttribute FontNameAttribute { get; }
        AutomationTextAttribute FontSizeAttribute { get; }
        AutomationTextAttribute FontWeightAttribute { get; }
        AutomationTextAttribute ForegroundColorAttribute { get; }
        AutomationTextAttribute HorizontalTextAlignmentAttribute { get; }
        AutomationTextAttribute IndentationFirstLineAttribute { get; }
        AutomationTextAttribute IndentationLeadingAttribute { get; }
        AutomationTextAttribute IndentationTrailingAttribute { get; }
        AutomationTextAttribute IsHiddenAttribute { get; }
        AutomationTextAttribute IsItalicAttribute { get; }
        AutomationTextAttribute IsReadOnlyAttribute { get; }
        AutomationTextAttribute IsSubscriptAttribute { get; }
        AutomationTextAttribute IsSuperscriptAttribute { get; }
        AutomationTextAttribute MarginBottomAttribute { get; }
        AutomationTextAttribute MarginLeadingAttribute { get; }
        AutomationTextAttribute MarginTopAttribute { get; }
        AutomationTextAttribute MarginTrailingAttribute { get; }
        AutomationTextAttribute OutlineStylesAttribute { get; }
        AutomationTextAttribute OverlineColorAttribute { get; }
        AutomationTextAttribute OverlineStyleAttribute { get; }
        AutomationTextAttribute StrikethroughColorAttribute { get; }
        AutomationTextAttribute StrikethroughStyleAttribute { get; }
        AutomationTextAttribute TabsAttribute { get; }
        AutomationTextAttribute TextFlowDirectionsAttribute { get; }
        AutomationTextAttribute UnderlineColorAttribute { get; }
        AutomationTextAttribute UnderlineStyleAttribute { get; }
        /// <summary>
        /// The range that spans the whole text of the element.
        /// </summary>
        TextPatternRange DocumentRange { get; }
        SupportedTextSelection SupportedTextSelection { get; }

        /// <summary>
        /// Handlers are passed in by the caller, who keeps the reference.
        /// </summary>
        void AddTextChangedEventHandler(AutomationEventHandler onTextChanged);
        void AddTextSelectionChangedEventHandler(AutomationEventHandler onTextSelectionChange);
        TextPatternRange[] GetTextSelection();
        TextPatternRange[] GetVisibleRanges();
        TextPatternRange RangeFromChild(AutomationElement childElement);
        /// <summary>
        /// Takes a System.Drawing point in screen coordinates, not a WPF point.
        /// </summary>
        TextPatternRange RangeFromPoint(System.Drawing.Point screenLocation);
    }
}
