/*
 * Maps a requested element interface to its concrete wrapper and builds it from a locator and a
 * timeout. The first overload rejects a by-element locator that has no element. It then compares
 * typeof(T) with each supported interface by exact equality and constructs the matching class; any
 * other type throws. The second overload wraps an existing element in a by-element locator and
 * reuses its timeout, which is how ElementList turns found elements into typed items.
 */
using System;

namespace C9UIAutomation.Elements
{
    public static class ElementFactory<T> where T: IElement
    {
        public static T CreateElement(Locator locator, int timeOutMilliseconds = Element.DEFAULT_TIMEOUT_MILLISECONDS)
        {
            // Only by-element locators need Element set; other locator types pass this check with
            // it null.
            if (locator.Element == null && locator.By == LocatorType.Element)
            {
                throw new Exception("the element reference cannot be null when using a location by element");
            }

            T elt;
            // Exact type equality: T must be one of the listed interfaces. A concrete class or an
            // interface derived from a listed one falls through to the final else.
            if (typeof(T) == typeof(IElement))
            {
                // The cast goes through IElement because C# allows no direct conversion from a
                // concrete class to the type parameter T.
                elt = (T) (IElement) new Element(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IButtonElement))
            {
                elt = (T) (IElement) new ButtonElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IRepeatButtonElement))
            {
                // RepeatButtonElement has its own branch and derives straight from Element, not
                // from ButtonElement.
                elt = (T) (IElement) new RepeatButtonElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(ITextBoxElement))
            {
                elt = (T)(IElement) new TextBoxElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(ICheckBoxElement))
            {
                elt = (T)(IElement) new CheckBoxElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(ITextElement))
            {
                elt = (T)(IElement) new TextElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IToggleButtonElement))
            {
                elt = (T)(IElement) new ToggleButtonElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IScrollableElement))
            {
                elt = (T)(IElement) new ScrollableElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IGroupedComboBoxElement))
            {
                // Grouped combo boxes have their own branch; with exact equality, the
                // IComboBoxElement branch below never yields a GroupedComboBoxElement.
                elt = (T)(IElement) new GroupedComboBoxElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IComboBoxElement))
            {
                elt = (T)(IElement) new ComboBoxElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IComboBoxItemElement))
            {
                // Item wrappers built here use their locator constructor, not the
                // AutomationElement one, even when ElementList.GetItems is the caller.
                elt = (T)(IElement) new ComboBoxItemElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IVerticalSliderElement))
            {
                elt = (T)(IElement) new VerticalSliderElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IHorizontalSliderElement))
            {
                elt = (T)(IElement) new HorizontalSliderElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IRadioButtonElement))
            {
                elt = (T)(IElement) new RadioButtonElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IRadioButtonGroupElement))
            {
                // List-type wrappers take no item locator here; each constructor supplies its own,
                // such as the RadioButton class name for this group.
                elt = (T) (IElement) new RadioButtonGroupElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IListBoxElement))
            {
                elt = (T) (IElement) new ListBoxElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IListBoxItemElement))
            {
                elt = (T) (IElement) new ListBoxItemElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IListItemElement))
            {
                elt = (T) (IElement) new ListItemElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IHorizontalScrollBarElement))
            {
                elt = (T) (IElement) new HorizontalScrollBarElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IVerticalScrollBarElement))
            {
                elt = (T) (IElement) new VerticalScrollBarElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IScrollViewerElement))
            {
                elt = (T) (IElement) new ScrollViewerElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IContextMenuElement))
            {
                elt = (T) (IElement) new ContextMenuElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IWindowElement))
            {
                elt = (T) (IElement) new WindowElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IBorderElement))
            {
                elt = (T) (IElement) new BorderElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IMultiComboBoxListItemElement))
            {
                elt = (T) (IElement) new MultiComboBoxListItemElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IExpanderElement))
            {
                elt = (T) (IElement) new ExpanderElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(ISelectionListBoxElement))
            {
                elt = (T) (IElement) new SelectionListBoxElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(ISelectionListBoxItemElement))
            {
                elt = (T) (IElement) new SelectionListBoxItemElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(ITabControlElement))
            {
                elt = (T) (IElement) new TabControlElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(ITabItemElement))
            {
                elt = (T) (IElement) new TabItemElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IDataGridElement))
            {
                // Pairs with the row and cell branches below: rows are found by class DataGridRow
                // and cells by DataGridCell, each built through this factory.
                elt = (T) (IElement) new DataGridElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IDataGridRowElement))
            {
                elt = (T) (IElement) new DataGridRowElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IDataGridCellElement))
            {
                elt = (T) (IElement) new DataGridCellElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(ILegacyDataGridElement))
            {
                elt = (T) (IElement) new LegacyDataGridElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(IDraggableButtonElement))
            {
                // DraggableButtonElement derives from ButtonElement, but only an exact
                // IDraggableButtonElement reaches this branch.
                elt = (T) (IElement) new DraggableButtonElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(ITreeViewElement))
            {
                elt = (T) (IElement) new TreeViewElement(locator, timeOutMilliseconds);
            }
            else if (typeof(T) == typeof(ITreeViewItemElement))
            {
                elt = (T) (IElement) new TreeViewItemElement(locator, timeOutMilliseconds);
            }
            else
            {
                // Reached for any type not matched above, for example a concrete class passed as
                // T.
                throw new Exception(string.Format($"Element type {typeof(T)} not supported."));
            }

            return elt;
        }
        
        
        /// <summary>
        /// Re-wraps an existing element as T: the new wrapper gets a by-element locator pointing at
        /// fromElement and copies its timeout.
        /// </summary>
        public static T CreateElement(IElement fromElement)
        {
            // Checked before the locator is built; without it, a null element would reach the
            // by-element check above and fail with a different message.
            if (fromElement == null)
            {
                throw new Exception("Cannot create element from null.");
            }
            
            return CreateElement(Locate.ByElement(fromElement), fromElement.TimeOutMilliseconds);
        }
    }
}
