/*
 * Wraps one UI Automation element behind the IElement and IAutomationElement interfaces so callers
 * can find controls, read their properties and drive them. The locator constructor resolves the
 * underlying AutomationElement once, in one of three ways: by copying it from another Element, by
 * waiting for it under a parent element, or by waiting for it under the desktop root. Every later
 * member reads from or acts on that stored AutomationElement. Mouse and keyboard work is built as
 * an Actions chain carrying the element's InputMode and run with Perform. Property getters and
 * pattern calls query the automation tree each time they are used, so their values reflect the
 * control at the moment of reading, and most pattern members throw when the control does not
 * support that pattern.
 */
using System.Drawing;
using DrameNix.Common.Automation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;
using Keys = Win32Input.KeyCode;

namespace C9UIAutomation.Elements
{
    public partial class Element : IElement, IAutomationElement
    {
        /// <summary>
        /// Records how this element was found. Every constructor path that starts from an existing
        /// automation element resets it to Locate.None(), so in that case it holds no way to find
        /// the element again.
        /// </summary>
        public Locator Locator { get; set; }
        /// <summary>
        /// Passed to every Actions chain built below, except the Mouse-prefixed methods and
        /// Toggle(int, InputMode), which choose their own mode. Wrapping or searching relative to
        /// another element copies that element's mode.
        /// </summary>
        public InputMode InputMode { get; set; }
        /// <summary>
        /// Only the locator constructor uses this value for its search. WaitForElement and
        /// TryWaitForElement take their own argument, and the selection helpers pass the default
        /// constant.
        /// </summary>
        public int TimeOutMilliseconds { get; set; }

        #region Constructors

        /// <summary>
        /// Resolves the locator right away, so construction blocks until the element is found or
        /// the timeout passes, and throws on failure. The timeout is stored first because both
        /// search branches read it.
        /// </summary>
        public Element(Locator locator, int timeoutMilliseconds = DEFAULT_TIMEOUT_MILLISECONDS)
        {
            Locator = locator;
            TimeOutMilliseconds = timeoutMilliseconds;

            // Wrapping an existing Element involves no search. The new instance shares the
            // source's automation element and input mode.
            if (locator.By == LocatorType.Element)
            {
                // The Element and Relative branches both dereference locator.Element, so a null
                // reference is rejected before any tree access.
                if (locator.Element == null) throw new Exception("Cannot create an element with a null reference");

                // Don't need to find anything
                Locator = Locate.None();
                // Locator was reassigned on the line above, so this reads from the local
                // parameter, which still holds the source element.
                AutomationElement = locator.Element.AutomationElement;
                InputMode = locator.Element.InputMode;
                return;
            }

            // A relative locator is searched among the descendants of locator.Element rather than
            // the whole desktop. The source element's input mode is inherited.
            if (locator.ReferenceType == ReferenceType.Relative)
            {
                if (locator.Element == null) throw new Exception("Cannot create an element with a null reference");
                // Goes through the explicit interface so the wait runs on the parent's tree. If
                // nothing matches within the timeout, WaitForElement throws and construction
                // fails.
                AutomationElement = ((IAutomationElement)locator.Element).WaitForElement(locator, TimeOutMilliseconds);
                InputMode = locator.Element.InputMode;
                return;
            }

            // Absolute search: a temporary Element wraps the desktop root and polls its
            // descendants for the locator until TimeOutMilliseconds passes.
            AutomationElement =
                new Element(AutomationElement.RootElement, InputMode).WaitForElement(locator, TimeOutMilliseconds);
        }

        /// <summary>
        /// Wraps an automation element that is already known. It performs no search and no timeout
        /// is set.
        /// </summary>
        public Element(AutomationElement automationElement, InputMode inputMode)
        {
            Locator = Locate.None();
            AutomationElement = automationElement;
            InputMode = inputMode;
        }

        /// <summary>
        /// Copy constructor. The new instance shares the same automation element and input mode as
        /// the source, with its locator reset to none.
        /// </summary>
        public Element(IElement element) : this(element.AutomationElement, element.InputMode)
        {
        }

        #endregion

        #region Manipulate

        /// <summary>
        /// Elements that implement IElementHasValuePattern are cleared by writing an empty string
        /// through ValuePattern. Any other element is cleared with simulated input.
        /// </summary>
        public void Clear()
        {
            if (this is IElementHasValuePattern)
            {
                SetValue(string.Empty);
            }
            else
            {
                // The steps run in order once Perform is called: a double-click on the element,
                // then Ctrl+A to select all its text, then Delete to remove the selection.
                new Actions(this, InputMode)
                    .DoubleClick()
                    .SendCombinationKeys(Keys.CONTROL, Keys.KEY_A)
                    .SendKeys(Keys.DELETE)
                    .Perform();
            }
        }

        /// <summary>
        /// Sends the string through a one-step Actions chain that uses this element's InputMode.
        /// </summary>
        public void SendKeys(string keys)
        {
            new Actions(this, InputMode)
                .SendKeys(keys)
                .Perform();
        }

        /// <summary>
        /// Overload for a single key code, built the same way as the string version.
        /// </summary>
        public void SendKeys(Keys keyCode)
        {
            new Actions(this, InputMode)
                .SendKeys(keyCode)
                .Perform();
        }

        /// <summary>
        /// Click using this element's InputMode. MouseClick below always uses mouse input instead.
        /// </summary>
        public void Click()
        {
            new Actions(this, InputMode).Click().Perform();
        }

        /// <summary>
        /// Forces InputMode.Mouse whatever the element's own mode is. MouseClickAndHold and
        /// MouseRelease do the same.
        /// </summary>
        public void MouseClick()
        {
            new Actions(this, C9UIAutomation.InputMode.Mouse).Click().Perform();
        }

        /// <summary>
        /// Moves by the given offsets and clicks there. Each call builds a new Actions chain, so
        /// offsets do not add up across calls.
        /// </summary>
        public void ClickByOffset(int offsetX, int offsetY)
        {
            new Actions(this, InputMode).MoveByOffset(offsetX, offsetY).Click().Perform();
        }

        /// <summary>
        /// Leaves the button down after Perform. Release or MouseRelease must follow for the press
        /// to end.
        /// </summary>
        public void ClickAndHold()
        {
            new Actions(this, InputMode).ClickAndHold().Perform();
        }

        /// <summary>
        /// Ends a press started by ClickAndHold, using the same InputMode so both halves go through
        /// the same input path.
        /// </summary>
        public void Release()
        {
            new Actions(this, InputMode).Release().Perform();
        }

        /// <summary>
        /// Mouse-forced version of ClickAndHold. Pair it with MouseRelease, not Release, when the
        /// element's InputMode is not Mouse.
        /// </summary>
        public void MouseClickAndHold()
        {
            new Actions(this, C9UIAutomation.InputMode.Mouse).ClickAndHold().Perform();
        }

        public void MouseRelease()
        {
            new Actions(this, C9UIAutomation.InputMode.Mouse).Release().Perform();
        }

        public void DoubleClick()
        {
            new Actions(this, InputMode).DoubleClick().Perform();
        }

        public void ContextClick()
        {
            new Actions(this, InputMode).ContextClick().Perform();
        }

        /// <summary>
        /// Drags from this element to the target element and drops it there, all in one Actions
        /// chain.
        /// </summary>
        public void DragAndDrop(IElement element)
        {
            new Actions(this, InputMode).DragAndDrop(element).Perform();
        }

        /// <summary>
        /// Like DragAndDrop, but the chain ends with the button still held, so a release call must
        /// follow.
        /// </summary>
        public void DragAndHold(IElement element)
        {
            new Actions(this, InputMode).DragAndHold(element).Perform();
        }

        /// <summary>
        /// Moves the pointer or focus onto this element without clicking.
        /// </summary>
        public void MoveToElement()
        {
            new Actions(this, InputMode).MoveTo().Perform();
        }

        #endregion

        #region Scroll

        /// <summary>
        /// Scroll helpers check the ScrollPattern flag first and do nothing on elements that cannot
        /// scroll in that direction. The page steps use the Large amounts and the line steps use
        /// the Small amounts.
        /// </summary>
        public void ScrollPageUp()
        {
            if (VerticallyScrollable)
                ScrollVertical(ScrollAmount.LargeDecrement);
        }

        public void ScrollPageDown()
        {
            if (VerticallyScrollable)
                ScrollVertical(ScrollAmount.LargeIncrement);
        }

        public void ScrollUp()
        {
            if (VerticallyScrollable)
                ScrollVertical(ScrollAmount.SmallDecrement);
        }

        public void ScrollDown()
        {
            if (VerticallyScrollable)
                ScrollVertical(ScrollAmount.SmallIncrement);
        }

        /// <summary>
        /// Horizontal steps are gated on HorizontallyScrollable, independently of vertical
        /// scrolling.
        /// </summary>
        public void ScrollLeft()
        {
            if (HorizontallyScrollable)
                ScrollHorizontal(ScrollAmount.SmallDecrement);
        }

        public void ScrollRight()
        {
            if (HorizontallyScrollable)
                ScrollHorizontal(ScrollAmount.SmallIncrement);
        }

        /// <summary>
        /// Passing the current horizontal percent keeps the horizontal position where it is. If the
        /// element cannot scroll horizontally, that value is ScrollPattern.NoScroll (-1), which
        /// also leaves that axis unchanged.
        /// </summary>
        public void ScrollToTop()
        {
            // When the element cannot scroll vertically, the percent reads -1, so the check fails
            // and nothing is done.
            if (VerticalScrollPercent > 0)
                SetScrollPercent(HorizontalScrollPercent, 0);
        }

        /// <summary>
        /// Sets only the vertical axis to 100 percent, carrying the horizontal percent through
        /// unchanged as in ScrollToTop.
        /// </summary>
        public void ScrollToBottom()
        {
            if (VerticalScrollPercent < 100)
                SetScrollPercent(HorizontalScrollPercent, 100);
        }

        #endregion

        #region Toggle

        /// <summary>
        /// Clicks at a point shifted sideways from the element's clickable point, using only screen
        /// coordinates. For example, a clickable point of (200, 150) with offsetX -40 clicks at
        /// (160, 150). The Y coordinate is never shifted.
        /// </summary>
        public void Toggle(int offsetX, InputMode inputMode = C9UIAutomation.InputMode.Mouse)
        {
            // Throws if the control exposes no clickable point.
            var point = ClickablePoint;
            point.X += offsetX;
            // The Actions chain is built without this element, so it acts on the computed point
            // alone.
            new Actions(inputMode).Click(point).Perform();
        }

        #endregion

        #region IAutomationElement Implementations

        /// <summary>
        /// The wrapped automation element. Every property and pattern member below reads through
        /// it, and it stays the same unless the caller replaces it.
        /// </summary>
        public AutomationElement AutomationElement { get; set; }

        /// <summary>
        /// Searches all descendants, not the element itself, for the first element whose locator
        /// property equals the reference. Unlike FindChildElement, a miss throws.
        /// </summary>
        public AutomationElement FindElement(Locator locator)
        {
            // Descendants scope can walk the whole subtree, so on large trees this is much slower
            // than a children-only search.
            const TreeScope scope = TreeScope.Descendants;
            var element = AutomationElement.FindFirst(scope,
                new PropertyCondition(locator.By.ToAutomationProperty(), locator.Reference));

            if (element == null)
            {
                throw new Exception("The automation element was not found");
            }

            return element;
        }

        /// <summary>
        /// Searches direct children only, and returns null rather than throwing when nothing
        /// matches.
        /// </summary>
        public AutomationElement FindChildElement(Locator locator)
        {
            const TreeScope scope = TreeScope.Children;
            return AutomationElement.FindFirst(scope,
                new PropertyCondition(locator.By.ToAutomationProperty(), locator.Reference));
        }

        /// <summary>
        /// Follows a path one level at a time: each locator is matched against the children of the
        /// element found by the previous one. For example, (window, pane, button) finds the button
        /// inside the pane inside the window. With no locators it returns this element itself.
        /// </summary>
        public AutomationElement FindRecursiveChildElement(params Locator[] locators)
        {
            const TreeScope scope = TreeScope.Children;
            var element = AutomationElement;
            foreach (var locator in locators)
            {
                element = element.FindFirst(scope,
                    new PropertyCondition(locator.By.ToAutomationProperty(), locator.Reference));
            }

            return element;
        }

        /// <summary>
        /// Returns every matching descendant in tree order. When nothing matches, FindAll gives an
        /// empty collection and the result is an empty list.
        /// </summary>
        public IEnumerable<AutomationElement> FindElements(Locator locator)
        {
            const TreeScope scope = TreeScope.Descendants;
            var collection = AutomationElement.FindAll(scope,
                new PropertyCondition(locator.By.ToAutomationProperty(), locator.Reference));
            // The automation collection is copied into an array and then a list, so the result no
            // longer depends on the automation collection.
            var elements = new AutomationElement[collection.Count];
            collection.CopyTo(elements, 0);
            return elements.ToList();
        }

        /// <summary>
        /// Same as FindElements, but limited to direct children.
        /// </summary>
        public IEnumerable<AutomationElement> FindChildElements(Locator locator)
        {
            const TreeScope scope = TreeScope.Children;
            var collection = AutomationElement.FindAll(scope,
                new PropertyCondition(locator.By.ToAutomationProperty(), locator.Reference));
            var elements = new AutomationElement[collection.Count];
            collection.CopyTo(elements, 0);
            return elements.ToList();
        }

        /// <summary>
        /// Turns the throwing FindElement into a bool. Any exception, including a miss or a tree
        /// access error, produces false and a null element.
        /// </summary>
        public bool TryFindElement(Locator locator, out AutomationElement element)
        {
            try
            {
                element = FindElement(locator);
                return true;
            }
            catch (Exception)
            {
                element = null;
                return false;
            }
        }

        public bool TryFindChildElement(Locator locator, out AutomationElement element)
        {
            try
            {
                element = FindChildElement(locator);
                return true;
            }
            catch (Exception)
            {
                element = null;
                return false;
            }
        }

        /// <summary>
        /// Retries TryFindElement through Utils.IsTrueBeforeTimeOut with the given timeout and an
        /// argument of 100, until a search succeeds or time runs out.
        /// </summary>
        public AutomationElement WaitForElement(Locator locator, int timeoutMilliseconds = DEFAULT_TIMEOUT_MILLISECONDS)
        {
            // The lambda assigns this captured local, so after a successful wait it holds the
            // element from the attempt that succeeded.
            AutomationElement foundElement = null;

            if (!Utils.IsTrueBeforeTimeOut(() => TryFindElement(locator, out foundElement), timeoutMilliseconds, 100))
            {
                // The message names the locator type, the reference, the timeout and the runtime
                // id of the element searched from, which identifies the search root when a wait
                // fails.
                throw new Exception(String.Format("Element with {0} '{1}' not found within {2}ms from {3}.",
                    locator.By, locator.Reference, timeoutMilliseconds, GetRuntimeId().IntArrayToString()));
            }

            return foundElement;
        }

        /// <summary>
        /// Any failure of the wait, timeout or otherwise, gives false and a null element.
        /// </summary>
        public bool TryWaitForElement(Locator locator, out AutomationElement element, int timeoutMilliseconds = DEFAULT_TIMEOUT_MILLISECONDS)
        {
            try
            {
                element = WaitForElement(locator, timeoutMilliseconds);
                return true;
            }
            catch (Exception)
            {
                element = null;
                return false;
            }
        }

        /// <summary>
        /// Plain getters read Current, which queries the provider on each access.
        /// </summary>
        public string AcceleratorKey
        {
            get
            {
                return AutomationElement.Current.AcceleratorKey;
            }
        }

        public string AccessKey
        {
            get
            {
                return AutomationElement.Current.AccessKey;
            }
        }
        public string AutomationId
        {
            get
            {
                return AutomationElement.Current.AutomationId;
            }
        }

        /// <summary>
        /// Converts the double-valued rectangle to a System.Drawing rectangle. Each cast truncates
        /// toward zero, so Left 10.8 becomes 10 and Width 99.6 becomes 99.
        /// </summary>
        public Rectangle BoundingRectangle
        {
            get
            {
                var rect = AutomationElement.Current.BoundingRectangle;
                return new Rectangle((int)rect.Left, (int)rect.Top, (int)rect.Width, (int)rect.Height);
            }
        }

        public string ClassName
        {
            get
            {
                return AutomationElement.Current.ClassName;
            }
        }

        /// <summary>
        /// Reads the raw property value instead of calling GetClickablePoint, so an unsupported or
        /// missing point gives this class's own exception and not the library's one.
        /// </summary>
        public Point ClickablePoint
        {
            get
            {
                var point = AutomationElement.GetCurrentPropertyValue(AutomationElement.ClickablePointProperty);
                // When no clickable point exists, the value returned is not a
                // System.Windows.Point, so only a real point passes this check.
                if (point is System.Windows.Point)
                {
                    var windowsPoint = (System.Windows.Point)point;
                    // Truncates each coordinate: (12.7, 40.2) becomes (12, 40).
                    return new Point((int)windowsPoint.X, (int)windowsPoint.Y);
                }
                throw new Exception("The element does not have a ClickablePoint");
            }
        }

        public ControlType ControlType
        {
            get
            {
                return AutomationElement.Current.ControlType;
            }
        }

        public string FrameworkId
        {
            get
            {
                return AutomationElement.Current.FrameworkId;
            }
        }

        public bool HasKeyboardFocus
        {
            get
            {
                return AutomationElement.Current.HasKeyboardFocus;
            }
        }

        public string HelpText
        {
            get
            {
                return AutomationElement.Current.HelpText;
            }
        }

        public bool IsContentElement
        {
            get
            {
                return AutomationElement.Current.IsContentElement;
            }
        }

        public bool IsControlElement
        {
            get
            {
                return AutomationElement.Current.IsControlElement;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return AutomationElement.Current.IsEnabled;
            }
        }

        public bool IsKeyboardFocusable
        {
            get
            {
                return AutomationElement.Current.IsKeyboardFocusable;
            }
        }

        public bool IsOffScreen
        {
            get
            {
                return AutomationElement.Current.IsOffscreen;
            }
        }

        public bool IsPassword
        {
            get
            {
                return AutomationElement.Current.IsPassword;
            }
        }

        /// <summary>
        /// Unboxing casts like this one throw InvalidCastException if the provider returns the
        /// AutomationElement.NotSupported sentinel instead of a bool. PositionInSet and SizeOfSet
        /// behave the same way.
        /// </summary>
        public bool IsRequiredForForm
        {
            get
            {
                return (bool) AutomationElement.GetCurrentPropertyValue(AutomationElement.IsRequiredForFormProperty);
            }
        }

        public string ItemStatus
        {
            get
            {
                return AutomationElement.Current.ItemStatus;
            }
        }

        public string ItemType
        {
            get
            {
                return AutomationElement.Current.ItemType;
            }
        }

        public AutomationElement LabeledBy
        {
            get
            {
                return AutomationElement.Current.LabeledBy;
            }
        }

        public string LocalizedControlType
        {
            get
            {
                return AutomationElement.Current.LocalizedControlType;
            }
        }

        public string Name
        {
            get
            {
                return AutomationElement.Current.Name;
            }
        }

        public int NativeWindowHandle
        {
            get
            {
                return AutomationElement.Current.NativeWindowHandle;
            }
        }

        public OrientationType Orientation
        {
            get
            {
                return AutomationElement.Current.Orientation;
            }
        }

        public int PositionInSet
        {
            get
            {
                return (int) AutomationElement.GetCurrentPropertyValue(AutomationElement.PositionInSetProperty);
            }
        }

        public int ProcessId
        {
            get
            {
                return AutomationElement.Current.ProcessId;
            }
        }

        /// <summary>
        /// Reads the runtime id as a property value. GetRuntimeId below asks for the same id
        /// through the element's method.
        /// </summary>
        public int[] RuntimeId
        {
            get
            {
                return (int[]) AutomationElement.GetCurrentPropertyValue(AutomationElement.RuntimeIdProperty);
            }
        }

        public int SizeOfSet
        {
            get
            {
                return (int) AutomationElement.GetCurrentPropertyValue(AutomationElement.SizeOfSetProperty);
            }
        }

        /// <summary>
        /// Compares the underlying automation elements, which are equal when they have the same
        /// runtime identifier, so two separate wrappers of the same control compare equal.
        /// </summary>
        public bool Equals(IElement element)
        {
            return AutomationElement.Equals(element.AutomationElement);
        }

        /// <summary>
        /// Uses the library call, which throws NoClickablePointException when the element has no
        /// clickable point. Coordinates are truncated to integers.
        /// </summary>
        public Point GetClickablePoint()
        {
            System.Windows.Point point = AutomationElement.GetClickablePoint();
            return new Point((int)point.X, (int)point.Y);
        }

        /// <summary>
        /// The point is converted whether or not the call succeeded, so the out value is only
        /// meaningful when the method returns true.
        /// </summary>
        public bool TryGetClickablePoint(out Point point)
        {
            System.Windows.Point clickablePoint;

            var success = AutomationElement.TryGetClickablePoint(out clickablePoint);

            point = new Point((int)clickablePoint.X, (int)clickablePoint.Y);

            return success;
        }

        public int[] GetRuntimeId()
        {
            return AutomationElement.GetRuntimeId();
        }

        public void SetFocus()
        {
            AutomationElement.SetFocus();
        }

        /// <summary>
        /// The pattern getters below read properties through GetCurrentPropertyValue and cast the
        /// result. On a control without that pattern, the value returned is the NotSupported
        /// sentinel and the cast throws.
        /// </summary>
        public ExpandCollapseState ExpandCollapseState
        {
            get
            {
                return ((ExpandCollapseState)AutomationElement.GetCurrentPropertyValue(ExpandCollapsePattern.ExpandCollapseStateProperty));
            }
        }

        /// <summary>
        /// GetCurrentPattern throws InvalidOperationException if the control does not support
        /// ExpandCollapsePattern. The same holds for every pattern cast like this one.
        /// </summary>
        public void Collapse()
        {
            ((ExpandCollapsePattern)AutomationElement.GetCurrentPattern(ExpandCollapsePattern.Pattern)).Collapse();
        }

        public void Expand()
        {
            ((ExpandCollapsePattern)AutomationElement.GetCurrentPattern(ExpandCollapsePattern.Pattern)).Expand();
        }

        /// <summary>
        /// PartiallyExpanded and LeafNode make both IsExpanded and IsCollapsed false.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return ExpandCollapseState == ExpandCollapseState.Expanded;
            }
        }

        public bool IsCollapsed
        {
            get
            {
                return ExpandCollapseState == ExpandCollapseState.Collapsed;
            }
        }

        public int ColumnCount
        {
            get
            {
                return ((int)AutomationElement.GetCurrentPropertyValue(GridPattern.ColumnCountProperty));
            }
        }

        public int RowCount
        {
            get
            {
                return ((int)AutomationElement.GetCurrentPropertyValue(GridPattern.RowCountProperty));
            }
        }

        /// <summary>
        /// Row and column are zero-based in GridPattern. Indexes outside RowCount or ColumnCount
        /// cause the pattern to throw.
        /// </summary>
        public AutomationElement GetItem(int row, int column)
        {
            return ((GridPattern)AutomationElement.GetCurrentPattern(GridPattern.Pattern)).GetItem(row, column);
        }

        public int Column
        {
            get
            {
                return ((int)AutomationElement.GetCurrentPropertyValue(GridItemPattern.ColumnProperty));
            }
        }

        public int ColumnSpan
        {
            get
            {
                return ((int)AutomationElement.GetCurrentPropertyValue(GridItemPattern.ColumnSpanProperty));
            }
        }

        /// <summary>
        /// Uses as, so a value that is not an element comes back as null instead of throwing.
        /// </summary>
        public AutomationElement ContainingGrid
        {
            get
            {
                return AutomationElement.GetCurrentPropertyValue(GridItemPattern.ContainingGridProperty) as AutomationElement;
            }
        }

        public int Row
        {
            get
            {
                return ((int)AutomationElement.GetCurrentPropertyValue(GridItemPattern.RowProperty));
            }
        }

        public int RowSpan
        {
            get
            {
                return ((int)AutomationElement.GetCurrentPropertyValue(GridItemPattern.RowSpanProperty));
            }
        }

        public void Invoke()
        {
            ((InvokePattern)AutomationElement.GetCurrentPattern(InvokePattern.Pattern)).Invoke();
        }

        /// <summary>
        /// Checks the supported patterns before asking for ItemContainerPattern, so an unsupported
        /// control gets this class's own message.
        /// </summary>
        public ItemContainerPattern GetCurrentItemContainerPattern()
        {
            if (!AutomationElement.GetSupportedPatterns().Contains(ItemContainerPattern.Pattern))
                throw new Exception("ItemContainerPattern not supported");

            return AutomationElement.GetCurrentPattern(ItemContainerPattern.Pattern) as ItemContainerPattern;
        }

        /// <summary>
        /// Finds the next container item after startAfter whose property equals value. A null
        /// startAfter starts from the first item. A null result means no further item matches.
        /// </summary>
        public AutomationElement FindItemByProperty(AutomationElement startAfter, AutomationProperty property,
            object value)
        {
            try
            {
                return GetCurrentItemContainerPattern().FindItemByProperty(startAfter, property, value);
            }
            catch (Exception exception)
            {
                // Rewraps any failure with the start item's name, the property's programmatic name
                // and the value, keeping the original as the inner exception.
                throw new Exception(
                    string.Format("There was a problem finding items with : {0}, {1}, {2} - {3}",
                        startAfter == null ? null : startAfter.Current.Name,
                        property.ProgrammaticName, value, exception.Message), exception);
            }
        }

        /// <summary>
        /// First item in the container matching the locator, wrapped with this element's input
        /// mode, or null when none matches.
        /// </summary>
        public IElement FindFirstElement(Locator locator)
        {
            var automationElement =
                FindItemByProperty(null, locator.By.ToAutomationProperty(), locator.Reference);

            return automationElement == null ? null : new Element(automationElement, InputMode);
        }

        /// <summary>
        /// Continues the container search after startAfter. FindAll calls this repeatedly to walk
        /// every match.
        /// </summary>
        public IElement FindNextElement(IElement startAfter, Locator locator)
        {
            var automationElement =
                FindItemByProperty(startAfter.AutomationElement, locator.By.ToAutomationProperty(), locator.Reference);

            return automationElement == null ? null : new Element(automationElement, InputMode);
        }

        /// <summary>
        /// Collects every container item matching the locator by chaining first and next searches.
        /// </summary>
        public List<IElement> FindAllElements(Locator locator)
        {
            return FindAll(() => FindFirstElement(locator), element => FindNextElement(element, locator));
        }

        /// <summary>
        /// Passes the property from AutomationProperty.LookupById(0) with a null value to
        /// FindItemByProperty. FindAllElements() relies on this to walk the container's items.
        /// </summary>
        public IElement FindFirstElement()
        {
            var automationElement = FindItemByProperty(null, AutomationProperty.LookupById(0), null);

            return automationElement == null ? null : new Element(automationElement, InputMode);
        }

        public IElement FindNextElement(IElement startAfter)
        {
            var startAfterElement = startAfter.AutomationElement;
            var automationElement = FindItemByProperty(startAfterElement, AutomationProperty.LookupById(0), null);

            return automationElement == null ? null : new Element(automationElement, InputMode);
        }

        /// <summary>
        /// Method groups stand in for the two lambdas: the parameterless FindFirstElement and the
        /// one-argument FindNextElement.
        /// </summary>
        public List<IElement> FindAllElements()
        {
            return FindAll(FindFirstElement, FindNextElement);
        }

        /// <summary>
        /// Walks a container: start with findFirst and feed each found element into findNext until
        /// one returns null. For example, items A, B and C give [A, B, C] after four calls. An
        /// empty container gives an empty list.
        /// </summary>
        private List<IElement> FindAll(Func<IElement> findFirst, Func<IElement, IElement> findNext)
        {
            var elements = new List<IElement>();

            var element = findFirst();
            while (element != null)
            {
                elements.Add(element);
                element = findNext(element);
            }

            return elements;
        }

        public int CurrentView
        {
            get
            {
                return ((int)AutomationElement.GetCurrentPropertyValue(MultipleViewPattern.CurrentViewProperty));
            }
        }

        /// <summary>
        /// Uses as, so a value that is not an int array gives null instead of throwing.
        /// </summary>
        public int[] SupportedViews
        {
            get
            {
                return AutomationElement.GetCurrentPropertyValue(MultipleViewPattern.SupportedViewsProperty) as int[];
            }
        }

        public bool RangeIsReadOnly
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(RangeValuePattern.IsReadOnlyProperty));
            }
        }

        public double RangeLargeChange
        {
            get
            {
                return ((double)AutomationElement.GetCurrentPropertyValue(RangeValuePattern.LargeChangeProperty));
            }
        }

        public double RangeMaximum
        {
            get
            {
                return ((double)AutomationElement.GetCurrentPropertyValue(RangeValuePattern.MaximumProperty));
            }
        }

        public double RangeMinimum
        {
            get
            {
                return ((double)AutomationElement.GetCurrentPropertyValue(RangeValuePattern.MinimumProperty));
            }
        }

        public double RangeSmallChange
        {
            get
            {
                return ((double)AutomationElement.GetCurrentPropertyValue(RangeValuePattern.SmallChangeProperty));
            }
        }

        public double RangeValue
        {
            get
            {
                return ((double)AutomationElement.GetCurrentPropertyValue(RangeValuePattern.ValueProperty));
            }
        }

        /// <summary>
        /// Hands value to RangeValuePattern. Values outside RangeMinimum and RangeMaximum are
        /// rejected by the pattern, not checked here.
        /// </summary>
        public void RangeSetValue(double value)
        {
            ((RangeValuePattern)AutomationElement.GetCurrentPattern(RangeValuePattern.Pattern)).SetValue(value);
        }

        public bool HorizontallyScrollable
        {
            get
            {
                return
                    ((bool)AutomationElement.GetCurrentPropertyValue(ScrollPattern.HorizontallyScrollableProperty));
            }
        }

        public double HorizontalScrollPercent
        {
            get
            {
                return ((double)AutomationElement.GetCurrentPropertyValue(ScrollPattern.HorizontalScrollPercentProperty));
            }
        }

        public double HorizontalViewSize
        {
            get
            {
                return ((double)AutomationElement.GetCurrentPropertyValue(ScrollPattern.HorizontalViewSizeProperty));
            }
        }

        public bool VerticallyScrollable
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(ScrollPattern.VerticallyScrollableProperty));
            }
        }

        public double VerticalScrollPercent
        {
            get
            {
                return ((double)AutomationElement.GetCurrentPropertyValue(ScrollPattern.VerticalScrollPercentProperty));
            }
        }

        public double VerticalViewSize
        {
            get
            {
                return ((double)AutomationElement.GetCurrentPropertyValue(ScrollPattern.VerticalViewSizeProperty));
            }
        }

        /// <summary>
        /// Counts as at the top when vertical scrolling is impossible. Otherwise it needs an exact
        /// 0 percent, so a value such as 0.01 reads as not at the top.
        /// </summary>
        public bool HasScrolledToTop
        {
            get
            {
                return VerticallyScrollable ? VerticalScrollPercent.Equals(0) : true;
            }
        }

        /// <summary>
        /// Same rule as HasScrolledToTop at the other end: true when not vertically scrollable,
        /// otherwise only at exactly 100 percent.
        /// </summary>
        public bool HasScrolledToBottom
        {
            get
            {
                return VerticallyScrollable ? VerticalScrollPercent.Equals(100) : true;
            }
        }

        /// <summary>
        /// Scrolls both axes in one call. ScrollAmount.NoAmount leaves an axis still.
        /// </summary>
        public void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount)
        {
            ((ScrollPattern)AutomationElement.GetCurrentPattern(ScrollPattern.Pattern)).Scroll(horizontalAmount, verticalAmount);
        }

        public void ScrollHorizontal(ScrollAmount amount)
        {
            ((ScrollPattern)AutomationElement.GetCurrentPattern(ScrollPattern.Pattern)).ScrollHorizontal(amount);
        }

        public void ScrollVertical(ScrollAmount amount)
        {
            ((ScrollPattern)AutomationElement.GetCurrentPattern(ScrollPattern.Pattern)).ScrollVertical(amount);
        }

        /// <summary>
        /// Each percent runs 0 to 100. ScrollPattern.NoScroll (-1) leaves that axis unchanged,
        /// which is how ScrollToTop and ScrollToBottom keep the horizontal position.
        /// </summary>
        public void SetScrollPercent(double horizontalPercent, double verticalPercent)
        {
            ((ScrollPattern)AutomationElement.GetCurrentPattern(ScrollPattern.Pattern)).SetScrollPercent(horizontalPercent, verticalPercent);
        }

        public void ScrollIntoView()
        {
            ((ScrollItemPattern)AutomationElement.GetCurrentPattern(ScrollItemPattern.Pattern)).ScrollIntoView();
        }

        public bool CanSelectMultiple
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(SelectionPattern.CanSelectMultipleProperty));
            }
        }

        public bool IsSelectionRequired
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(SelectionPattern.IsSelectionRequiredProperty));
            }
        }

        /// <summary>
        /// Throws both when the selection is empty and when the pattern call fails, because
        /// TryGetSelectedElements reports both as false.
        /// </summary>
        public IEnumerable<T> GetSelectedElements<T>() where T : IElement
        {
            IEnumerable<T> elements;
            if (!TryGetSelectedElements(out elements) || elements == null)
            {
                throw new Exception("There was a problem using the selection pattern for this element");
            }

            return elements;
        }

        /// <summary>
        /// GetSelection is called first, and an empty or null result counts as failure. Otherwise
        /// every selected automation element is wrapped as a T through ElementFactory.
        /// </summary>
        public bool TryGetSelectedElements<T>(out IEnumerable<T> elements) where T : IElement
        {
            var selections = GetSelection();
            if (selections == null || selections.Length == 0)
            {
                elements = null;
                return false;
            }

            // Select is lazy, so the factory runs each time the returned sequence is enumerated,
            // not here. Every enumeration builds new wrappers with this element's input mode.
            elements = selections.Select(element => ElementFactory<T>.CreateElement(Locate.ByElement(new Element(element, InputMode)), DEFAULT_TIMEOUT_MILLISECONDS));
            return true;
        }

        /// <summary>
        /// An empty selection already fails inside TryGetSelectedElement, so the no-selected-item
        /// exception only fires when the first wrapper produced is itself null.
        /// </summary>
        public T GetSelectedElement<T>() where T : IElement
        {
            T element;
            if (!TryGetSelectedElement(out element))
            {
                throw new Exception("There was a problem using the selection pattern for this element");
            }

            if (element == null)
            {
                throw new Exception("There was no selected item for this element");
            }

            return element;
        }

        /// <summary>
        /// Returns true with the first selected element. The out value starts at default(T), so it
        /// is the default when the method returns false.
        /// </summary>
        public bool TryGetSelectedElement<T>(out T element) where T : IElement
        {
            element = default(T);
            IEnumerable<T> elements;
            if (!TryGetSelectedElements(out elements) || elements == null)
            {
                return false;
            }
            element = elements.FirstOrDefault();

            return true;
        }

        public bool IsSelected
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(SelectionItemPattern.IsSelectedProperty));
            }
        }

        public AutomationElement SelectionContainer
        {
            get
            {
                return AutomationElement.GetCurrentPropertyValue(SelectionItemPattern.SelectionContainerProperty) as AutomationElement;
            }
        }

        /// <summary>
        /// Adds this item to a multi-select container without clearing the current selection,
        /// unlike Select, which replaces the selection.
        /// </summary>
        public void AddToSelection()
        {
            ((SelectionItemPattern)AutomationElement.GetCurrentPattern(SelectionItemPattern.Pattern)).AddToSelection();
        }

        public void RemoveFromSelection()
        {
            ((SelectionItemPattern)AutomationElement.GetCurrentPattern(SelectionItemPattern.Pattern)).RemoveFromSelection();
        }

        public void Select()
        {
            ((SelectionItemPattern)AutomationElement.GetCurrentPattern(SelectionItemPattern.Pattern)).Select();
        }

        public void Cancel()
        {
            ((SynchronizedInputPattern)AutomationElement.GetCurrentPattern(SynchronizedInputPattern.Pattern)).Cancel();
        }

        public void StartListening(SynchronizedInputType inputType)
        {
            ((SynchronizedInputPattern)AutomationElement.GetCurrentPattern(SynchronizedInputPattern.Pattern)).StartListening(inputType);
        }

        /// <summary>
        /// Header getters read property values with as and return null for a missing value. The Get
        /// methods below go through the pattern and throw when the pattern is missing.
        /// </summary>
        public AutomationElement[] ColumnHeaderItems
        {
            get
            {
                return AutomationElement.GetCurrentPropertyValue(TableItemPattern.ColumnHeaderItemsProperty) as AutomationElement[];
            }
        }

        public AutomationElement[] RowHeaderItems
        {
            get
            {
                return AutomationElement.GetCurrentPropertyValue(TableItemPattern.RowHeaderItemsProperty) as AutomationElement[];
            }
        }

        public AutomationElement[] GetColumnHeaderItems()
        {
            return ((TableItemPattern)AutomationElement.GetCurrentPattern(TableItemPattern.Pattern)).Current.GetColumnHeaderItems();
        }

        public AutomationElement[] GetRowHeaderItems()
        {
            return ((TableItemPattern)AutomationElement.GetCurrentPattern(TableItemPattern.Pattern)).Current.GetRowHeaderItems();
        }

        public AutomationElement[] ColumnHeaders
        {
            get
            {
                return AutomationElement.GetCurrentPropertyValue(TablePattern.ColumnHeadersProperty) as AutomationElement[];
            }
        }

        public AutomationElement[] RowHeaders
        {
            get
            {
                return AutomationElement.GetCurrentPropertyValue(TablePattern.RowHeadersProperty) as AutomationElement[];
            }
        }

        public RowOrColumnMajor RowOrColumnMajor
        {
            get
            {
                return ((RowOrColumnMajor)AutomationElement.GetCurrentPropertyValue(TablePattern.RowOrColumnMajorProperty));
            }
        }

        public AutomationElement[] GetColumnHeaders()
        {
            return ((TablePattern)AutomationElement.GetCurrentPattern(TablePattern.Pattern)).Current.GetColumnHeaders();
        }

        public AutomationElement[] GetRowHeaders()
        {
            return ((TablePattern)AutomationElement.GetCurrentPattern(TablePattern.Pattern)).Current.GetRowHeaders();
        }

        /// <summary>
        /// Each text attribute getter fetches the TextPattern and its whole-document range again,
        /// then reads one attribute over that range. A value that varies over the range comes back
        /// as TextPattern.MixedAttributeValue, and an unsupported attribute comes back as the
        /// NotSupported sentinel.
        /// </summary>
        public object AnimationStyleAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.AnimationStyleAttribute);
            }
        }

        public object BackgroundColorAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.BackgroundColorAttribute);
            }
        }

        public object BulletStyleAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.BulletStyleAttribute);
            }
        }

        public object CapStyleAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.CapStyleAttribute);
            }
        }

        public object CultureAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.CultureAttribute);
            }
        }

        public object FontNameAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.FontNameAttribute);
            }
        }

        public object FontSizeAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.FontSizeAttribute);
            }
        }

        public object FontWeightAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.FontWeightAttribute);
            }
        }

        public object ForegroundColorAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.ForegroundColorAttribute);
            }
        }

        public object HorizontalTextAlignmentAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.HorizontalTextAlignmentAttribute);
            }
        }

        public object IndentationFirstLineAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.IndentationFirstLineAttribute);
            }
        }

        public object IndentationLeadingAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.IndentationLeadingAttribute);
            }
        }

        public object IndentationTrailingAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.IndentationTrailingAttribute);
            }
        }

        public object IsHiddenAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.IsHiddenAttribute);
            }
        }

        public object IsItalicAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.IsItalicAttribute);
            }
        }

        public object IsReadOnlyAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.IsReadOnlyAttribute);
            }
        }

        public object IsSubscriptAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.IsSubscriptAttribute);
            }
        }

        public object IsSuperscriptAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.IsSuperscriptAttribute);
            }
        }

        public object MarginBottomAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.MarginBottomAttribute);
            }
        }

        public object MarginLeadingAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.MarginLeadingAttribute);
            }
        }

        public object MarginTopAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.MarginTopAttribute);
            }
        }

        public object MarginTrailingAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.MarginTrailingAttribute);
            }
        }

        /// <summary>
        /// Returned for comparison with the attribute getters above: an attribute equal to this
        /// object differs across the document.
        /// </summary>
        public object MixedAttributeValue
        {
            get
            {
                return TextPattern.MixedAttributeValue;
            }
        }

        public object OutlineStylesAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.OutlineStylesAttribute);
            }
        }

        public object OverlineColorAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.OverlineColorAttribute);
            }
        }

        public object OverlineStyleAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.OverlineStyleAttribute);
            }
        }

        public object StrikethroughColorAttribute
        {
            get
            {
                return
                    DocumentRange.GetAttributeValue(TextPattern.StrikethroughColorAttribute);
            }
        }

        public object StrikethroughStyleAttribute
        {
            get
            {
                return
                    DocumentRange.GetAttributeValue(TextPattern.StrikethroughStyleAttribute);
            }
        }

        public object TabsAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.TabsAttribute);
            }
        }

        public object TextFlowDirectionsAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.TextFlowDirectionsAttribute);
            }
        }

        public object UnderlineColorAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.UnderlineColorAttribute);
            }
        }

        public object UnderlineStyleAttribute
        {
            get
            {
                return DocumentRange.GetAttributeValue(TextPattern.UnderlineStyleAttribute);
            }
        }

        /// <summary>
        /// TreeScope.Element limits the handler to text changes on this element alone, not its
        /// children.
        /// </summary>
        public void AddTextChangedEventHandler(AutomationEventHandler onTextChanged)
        {
            Automation.AddAutomationEventHandler(TextPattern.TextChangedEvent, AutomationElement, TreeScope.Element, onTextChanged);
        }

        public void AddTextSelectionChangedEventHandler(AutomationEventHandler onTextSelectionChange)
        {
            Automation.AddAutomationEventHandler(TextPattern.TextSelectionChangedEvent, AutomationElement, TreeScope.Element, onTextSelectionChange);
        }

        /// <summary>
        /// A new range covering all of the control's text is fetched on each access. It is not
        /// cached.
        /// </summary>
        public System.Windows.Automation.Text.TextPatternRange DocumentRange
        {
            get
            {
                return (((TextPattern)AutomationElement.GetCurrentPattern(TextPattern.Pattern)).DocumentRange);
            }
        }

        public SupportedTextSelection SupportedTextSelection
        {
            get
            {
                return (((TextPattern)AutomationElement.GetCurrentPattern(TextPattern.Pattern)).SupportedTextSelection);
            }
        }

        public System.Windows.Automation.Text.TextPatternRange[] GetTextSelection()
        {
            return (((TextPattern)AutomationElement.GetCurrentPattern(TextPattern.Pattern)).GetSelection());
        }

        public System.Windows.Automation.Text.TextPatternRange[] GetVisibleRanges()
        {
            return (((TextPattern)AutomationElement.GetCurrentPattern(TextPattern.Pattern)).GetVisibleRanges());
        }

        public System.Windows.Automation.Text.TextPatternRange RangeFromChild(AutomationElement childElement)
        {
            return (((TextPattern)AutomationElement.GetCurrentPattern(TextPattern.Pattern)).RangeFromChild(childElement));
        }

        /// <summary>
        /// Converts the integer screen coordinates into the System.Windows.Point that TextPattern
        /// expects.
        /// </summary>
        public System.Windows.Automation.Text.TextPatternRange RangeFromPoint(Point screenLocation)
        {
            return (((TextPattern)AutomationElement.GetCurrentPattern(TextPattern.Pattern)).RangeFromPoint(new System.Windows.Point(screenLocation.X, screenLocation.Y)));
        }

        public ToggleState ToggleState
        {
            get
            {
                return ((ToggleState)AutomationElement.GetCurrentPropertyValue(TogglePattern.ToggleStateProperty));
            }
        }

        public void Toggle()
        {
            ((TogglePattern)AutomationElement.GetCurrentPattern(TogglePattern.Pattern)).Toggle();
        }

        public bool Toggled
        {
            get
            {
                return ToggleState == ToggleState.On;
            }
        }

        /// <summary>
        /// Toggles only when the state is the opposite of what is wanted. For example, check = true
        /// with Off calls Toggle, while On does nothing. Indeterminate matches neither test, so no
        /// toggle happens.
        /// </summary>
        public void Toggle(bool check)
        {
            if (ToggleState == (check ? ToggleState.Off : ToggleState.On))
            {
                Toggle();
            }
        }

        public bool Checked
        {
            get
            {
                return Toggled;
            }
        }

        /// <summary>
        /// Check() with no argument checks the box. Check(false) unchecks it. Both go through
        /// Toggle(bool), so repeated calls with the same argument leave the state unchanged.
        /// </summary>
        public void Check(bool check = true)
        {
            Toggle(check);
        }

        public bool CanMove
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(TransformPattern.CanMoveProperty));
            }
        }

        public bool CanResize
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(TransformPattern.CanResizeProperty));
            }
        }

        public bool CanRotate
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(TransformPattern.CanRotateProperty));
            }
        }

        /// <summary>
        /// The coordinates go straight to TransformPattern. Whether the window can move is not
        /// checked here, so CanMove should be read first.
        /// </summary>
        public void Move(double x, double y)
        {
            ((TransformPattern)AutomationElement.GetCurrentPattern(TransformPattern.Pattern)).Move(x, y);
        }

        public void Resize(double width, double height)
        {
            ((TransformPattern)AutomationElement.GetCurrentPattern(TransformPattern.Pattern)).Resize(width, height);
        }

        public void Rotate(double degrees)
        {
            ((TransformPattern)AutomationElement.GetCurrentPattern(TransformPattern.Pattern)).Rotate(degrees);
        }

        public bool IsReadOnly
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(ValuePattern.IsReadOnlyProperty));
            }
        }

        /// <summary>
        /// Casting with (string) returns null for a null value but throws if the provider returns a
        /// non-string sentinel.
        /// </summary>
        public string Value
        {
            get
            {
                return ((string)AutomationElement.GetCurrentPropertyValue(ValuePattern.ValueProperty));
            }
        }

        public void SetValue(string value)
        {
            ((ValuePattern)AutomationElement.GetCurrentPattern(ValuePattern.Pattern)).SetValue(value);
        }

        /// <summary>
        /// Brings a virtualized item into the automation tree, so its other patterns and properties
        /// become readable.
        /// </summary>
        public void Realize()
        {
            ((VirtualizedItemPattern)AutomationElement.GetCurrentPattern(VirtualizedItemPattern.Pattern)).Realize();
        }

        public bool CanMaximize
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(WindowPattern.CanMaximizeProperty));
            }
        }

        public bool CanMinimize
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(WindowPattern.CanMinimizeProperty));
            }
        }

        public bool IsModal
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(WindowPattern.IsModalProperty));
            }
        }

        public bool IsTopmost
        {
            get
            {
                return ((bool)AutomationElement.GetCurrentPropertyValue(WindowPattern.IsTopmostProperty));
            }
        }

        public WindowInteractionState WindowInteractionState
        {
            get
            {
                return ((WindowInteractionState)AutomationElement.GetCurrentPropertyValue(WindowPattern.WindowInteractionStateProperty));
            }
        }

        public WindowVisualState WindowVisualState
        {
            get
            {
                return ((WindowVisualState)AutomationElement.GetCurrentPropertyValue(WindowPattern.WindowVisualStateProperty));
            }
        }

        public void Close()
        {
            ((WindowPattern)AutomationElement.GetCurrentPattern(WindowPattern.Pattern)).Close();
        }

        public void SetWindowVisualState(WindowVisualState state)
        {
            ((WindowPattern)AutomationElement.GetCurrentPattern(WindowPattern.Pattern)).SetWindowVisualState(state);
        }

        /// <summary>
        /// Returns false when the window does not become idle within the given milliseconds.
        /// </summary>
        public bool WaitForInputIdle(int milliseconds)
        {
            return ((WindowPattern)AutomationElement.GetCurrentPattern(WindowPattern.Pattern)).WaitForInputIdle(milliseconds);
        }

        #endregion

        #region IElement Implementations

        /// <summary>
        /// IElement text maps to the automation Name, not to Value, so edit boxes report their name
        /// and not their content.
        /// </summary>
        public string Text
        {
            get
            {
                return Name;
            }
        }

        public bool Enabled
        {
            get
            {
                return IsEnabled;
            }
        }

        public bool Selected
        {
            get
            {
                return IsSelected;
            }
        }

        /// <summary>
        /// Visible means not reported as off screen. An element covered by another window can still
        /// count as displayed.
        /// </summary>
        public bool Displayed
        {
            get
            {
                return !IsOffScreen;
            }
        }

        public Rectangle BoundingRect
        {
            get
            {
                return BoundingRectangle;
            }
        }

        /// <summary>
        /// Integer midpoint of the truncated rectangle, with fractions dropped. For example, Left
        /// 10 and Right 31 give X = 20, and Top 5 and Bottom 8 give Y = 6.
        /// </summary>
        public Point CenterPoint
        {
            get
            {
                return new Point((BoundingRect.Left + BoundingRect.Right) / 2, (BoundingRect.Bottom + BoundingRect.Top) / 2);
            }
        }

        #endregion
    }
}
