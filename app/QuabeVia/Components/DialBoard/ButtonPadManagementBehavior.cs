/*
 * Shows or hides the eight rows of the inner grid according to the product type's display flags
 * and, in compact mode, fits as many of the scrollable rows as the height allows while the rest
 * can be paged through. Whenever the product type, mode, inner grid or either scroll button
 * changes, Setup rebuilds the row heights and wires the handlers. It then calls Calculate, which
 * HideShowButton uses to hide or reveal rows. Buttons and the mouse wheel then slide the
 * contiguous window of visible scrollable rows with MoveUp and MoveDown. A row counts as hidden
 * when its star height is 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.ProductType;

namespace QuabeVia.Components.DialBoard
{
    public class ButtonPadManagementBehavior : Behavior<Grid>
    {
        /// <summary>
        /// Each display flag read in Setup comes from this value, so assigning a new product type
        /// rebuilds every row height.
        /// </summary>
        public static readonly DependencyProperty ProductTypeProperty = DependencyProperty.Register(
            "ProductType", typeof (ITraderProductType), typeof (ButtonPadManagementBehavior), new PropertyMetadata(default(ITraderProductType), OnProductTypeChanged));

        private static void OnProductTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ButtonPadManagementBehavior behavior = d as ButtonPadManagementBehavior;
            if (behavior != null)
                behavior.Setup();
        }

        public ITraderProductType ProductType
        {
            get { return (ITraderProductType)GetValue(ProductTypeProperty); }
            set { SetValue(ProductTypeProperty, value); }
        }

        /// <summary>
        /// Compact mode shows the scroll buttons and limits the visible rows to the available
        /// height; outside it every row allowed by the product type stays visible.
        /// </summary>
        public static readonly DependencyProperty IsCompactModeProperty = DependencyProperty.Register(
            "IsCompactMode", typeof (bool), typeof (ButtonPadManagementBehavior), new PropertyMetadata(false, PropertyChangedCallback));

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ButtonPadManagementBehavior behavior = d as ButtonPadManagementBehavior;
            if (behavior != null)
                behavior.OnModeChanged((bool)e.OldValue, (bool) e.NewValue);
        }

        public bool IsCompactMode
        {
            get { return (bool)GetValue(IsCompactModeProperty); }
            set { SetValue(IsCompactModeProperty, value); }
        }

        /// <summary>
        /// Setup does nothing until both scroll buttons are set, because it subscribes to their
        /// clicks and toggles their visibility and enabled state.
        /// </summary>
        public static readonly DependencyProperty ScrollUpButtonProperty = DependencyProperty.Register(
            "ScrollUpButton", typeof(System.Windows.Controls.Button), typeof (ButtonPadManagementBehavior), new PropertyMetadata(default(System.Windows.Controls.Button), ScrollUpButtonChanged));

        private static void ScrollUpButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ButtonPadManagementBehavior behavior = d as ButtonPadManagementBehavior;
            if (behavior != null)
                behavior.Setup();
        }

        public System.Windows.Controls.Button ScrollUpButton
        {
            get { return (System.Windows.Controls.Button)GetValue(ScrollUpButtonProperty); }
            set { SetValue(ScrollUpButtonProperty, value); }
        }

        public static readonly DependencyProperty ScrollDownButtonProperty = DependencyProperty.Register(
            "ScrollDownButton", typeof(System.Windows.Controls.Button), typeof (ButtonPadManagementBehavior), new PropertyMetadata(default(System.Windows.Controls.Button), ScrollDownButtonChanged));

        private static void ScrollDownButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ButtonPadManagementBehavior behavior = d as ButtonPadManagementBehavior;
            if (behavior != null)
                behavior.Setup();
        }

        public System.Windows.Controls.Button ScrollDownButton
        {
            get { return (System.Windows.Controls.Button)GetValue(ScrollDownButtonProperty); }
            set { SetValue(ScrollDownButtonProperty, value); }
        }

        /// <summary>
        /// Setup indexes RowDefinitions 0 to 7 directly, so the inner grid needs at least eight row
        /// definitions.
        /// </summary>
        public static readonly DependencyProperty InnerGridProperty = DependencyProperty.Register(
            "InnerGrid", typeof (Grid), typeof (ButtonPadManagementBehavior), new PropertyMetadata(default(Grid), InnerGridChanged));

        private static void InnerGridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ButtonPadManagementBehavior behavior = d as ButtonPadManagementBehavior;
            if (behavior != null) 
                behavior.Setup();
        }

        public Grid InnerGrid
        {
            get { return (Grid)GetValue(InnerGridProperty); }
            set { SetValue(InnerGridProperty, value); }
        }

        /// <summary>
        /// Skips the rebuild when the mode value did not actually change.
        /// </summary>
        private void OnModeChanged(bool oldValue, bool newValue)
        {
            if (oldValue == newValue) return;
            Setup();
        }

        /// <summary>
        /// Setup is also called from every property callback, so whichever of attachment or the
        /// last required property comes later does the real work.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            if (AssociatedObject != null)
                Setup();
        }

        private void Setup()
        {
            // Until every one of these is available the behavior stays inactive; a later property
            // change calls Setup again.
            if (AssociatedObject == null || InnerGrid == null || ScrollUpButton == null || ScrollDownButton == null || ProductType == null)
                return;

            _numberOfVisibleRows = 0;
            // The rows below are reset to all visible, so Calculate must redistribute them even at
            // an unchanged height.
            _previousHeight = 0;
            // Setup runs repeatedly, so each handler is removed before it is added to keep exactly
            // one subscription.
            InnerGrid.SizeChanged -= OnSizeChanged;
            InnerGrid.SizeChanged += OnSizeChanged;
            AssociatedObject.PreviewMouseWheel -= AssociatedObjectOnPreviewMouseWheel;
            AssociatedObject.PreviewMouseWheel += AssociatedObjectOnPreviewMouseWheel;

            ScrollUpButton.Click -= ScrollUpButtonOnClick;
            ScrollUpButton.Click += ScrollUpButtonOnClick;

            ScrollDownButton.Click -= ScrollDownButtonOnClick;
            ScrollDownButton.Click += ScrollDownButtonOnClick;

            // Rows 1 to 5 are the only rows collected here, in grid order, and they form the
            // scrollable window; rows 0, 6 and 7 are counted as visible but are never hidden.
            _hidableRows.Clear();

            // Row 0 is shown only outside compact mode, where the scroll buttons are not shown.
            if (!IsCompactMode && ProductType.ShouldDisplayPageNavigation)
            {
                InnerGrid.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                _numberOfVisibleRows++;
            }
            else
            {
                InnerGrid.RowDefinitions[0].Height = new GridLength(0, GridUnitType.Star);
            }
            if (ProductType.ShouldDisplayGlobalSearch)
            {
                InnerGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                _numberOfVisibleRows++;
                _hidableRows.Add(InnerGrid.RowDefinitions[1]);

            }
            else
            {
                InnerGrid.RowDefinitions[1].Height = new GridLength(0, GridUnitType.Star);
            }
            if (ProductType.ShouldDisplayCallHistory)
            {
                InnerGrid.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
                _numberOfVisibleRows++;
                _hidableRows.Add(InnerGrid.RowDefinitions[2]);

            }
            else
            {
                InnerGrid.RowDefinitions[2].Height = new GridLength(0, GridUnitType.Star);
            }
            if (ProductType.ShouldDisplayCommunity)
            {
                InnerGrid.RowDefinitions[3].Height = new GridLength(1, GridUnitType.Star);
                _numberOfVisibleRows++;
                _hidableRows.Add(InnerGrid.RowDefinitions[3]);
            }
            else
            {
                InnerGrid.RowDefinitions[3].Height = new GridLength(0, GridUnitType.Star);
            }
            if (ProductType.ShouldDisplaySettings)
            {
                InnerGrid.RowDefinitions[4].Height = new GridLength(1, GridUnitType.Star);
                _numberOfVisibleRows++;
                _hidableRows.Add(InnerGrid.RowDefinitions[4]);
            }
            else
            {
                InnerGrid.RowDefinitions[4].Height = new GridLength(0, GridUnitType.Star);
            }
            if (ProductType.ShouldDisplayProfileDoNotDisturb)
            {
                InnerGrid.RowDefinitions[5].Height = new GridLength(1, GridUnitType.Star);
                _numberOfVisibleRows++;
                _hidableRows.Add(InnerGrid.RowDefinitions[5]);
            }
            else
            {
                InnerGrid.RowDefinitions[5].Height = new GridLength(0, GridUnitType.Star);
            }
            // Rows 6 and 7 add to the visible count, so they reduce how many hidable rows fit, but
            // they never scroll away.
            if (ProductType.ShouldDisplayMasterVolume)
            {
                InnerGrid.RowDefinitions[6].Height = new GridLength(1, GridUnitType.Star);
                _numberOfVisibleRows++;
            }
            else
            {
                InnerGrid.RowDefinitions[6].Height = new GridLength(0, GridUnitType.Star);
            }
            if (ProductType.ShouldDisplayRelease)
            {
                InnerGrid.RowDefinitions[7].Height = new GridLength(1, GridUnitType.Star);
                _numberOfVisibleRows++;
            }
            else
            {
                InnerGrid.RowDefinitions[7].Height = new GridLength(0, GridUnitType.Star);
            }
            // The buttons are collapsed outside compact mode, and the wheel handler ignores input
            // there too.
            ScrollUpButton.Visibility = IsCompactMode ? Visibility.Visible : Visibility.Collapsed;
            ScrollDownButton.Visibility = IsCompactMode ? Visibility.Visible : Visibility.Collapsed;
            Calculate();
        }

        /// <summary>
        /// A single wheel event moves the window by at most one row.
        /// </summary>
        private void AssociatedObjectOnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!IsCompactMode)
                return;
            
            // Deltas between -20 and 20 are ignored. A negative delta scrolls down. The enabled
            // check keeps MoveDown and MoveUp from running when no hidden row lies in that
            // direction.
            if (e.Delta <= -20)
            {
                if (ScrollDownButton.IsEnabled)
                    MoveDown();
            }
            else if (e.Delta >= 20)
            {
                if (ScrollUpButton.IsEnabled)
                    MoveUp();
            }
        }

        private void ScrollDownButtonOnClick(object sender, RoutedEventArgs e)
        {
            MoveDown();
        }

        private void ScrollUpButtonOnClick(object sender, RoutedEventArgs e)
        {
            MoveUp();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Calculate();
        }

        /// <summary>
        /// Last inner-grid height handled in compact mode; 0 forces the next Calculate to
        /// redistribute rows.
        /// </summary>
        private double _previousHeight;
        /// <summary>
        /// Count of rows 0 to 7 that Setup made visible, including rows that are not hidable.
        /// </summary>
        private int _numberOfVisibleRows;

        private readonly List<RowDefinition> _hidableRows = new List<RowDefinition>();

        private void Calculate()
        {
            if (InnerGrid == null || InnerGrid.RowDefinitions.Count == 0)
                return;

            // Rows are redistributed only in compact mode and only when the height differs from
            // the last one handled, so repeated size events at the same height do nothing.
            if (IsCompactMode && Math.Abs(_previousHeight - InnerGrid.ActualHeight) > double.Epsilon)
            {
                _previousHeight = InnerGrid.ActualHeight;
                HideShowButton();
            }
            else
            {
                // Resetting to 0 outside compact mode makes the first Calculate after switching
                // back to compact mode redistribute rows again.
                _previousHeight = 0;
            }

        }

        private void HideShowButton()
        {
            int rowsAvailable = _numberOfVisibleRows;
            // Each row is assumed to need 45 units of height. Example: 7 visible rows (all flags,
            // compact) at height 200 gives floor(200/45)=4 rows for display, so rowsToHide =
            // min(7-4, 5-1) = 3.
            double rowsForDisplay = Math.Min( Math.Floor(InnerGrid.ActualHeight / 45), rowsAvailable);
            // At least one hidable row stays visible, so the scroll and show steps always find one.
            double rowsToHide = Math.Min(rowsAvailable - rowsForDisplay, Math.Max(_hidableRows.Count - 1, 0));

            // The hidden rows are counted so that only the difference is applied. Continuing the
            // example right after Setup, 0 are hidden and HideNext runs 3 times, leaving rows 1
            // and 2 visible.
            int hiddenRows = _hidableRows.Count(r => r.Height.Value == 0);
            
            if (rowsToHide > hiddenRows)
            {
                double numToHide = rowsToHide - hiddenRows;
                while (numToHide-- > 0)
                    HideNext();
            }

            if (rowsToHide < hiddenRows)
            {
                double numToShow = hiddenRows - rowsToHide;
                while (numToShow-- > 0)
                    ShowNext();
            }

            CalculateCanMoveUpDown();
        }

        private void CalculateCanMoveUpDown()
        {
            // Scrolling up is possible only when the first hidable row is hidden, and scrolling
            // down only when the last one is; with no hidable rows the null comparison disables
            // both.
            ScrollUpButton.IsEnabled = (_hidableRows.FirstOrDefault()?.Height.Value == 0);
            ScrollDownButton.IsEnabled = (_hidableRows.LastOrDefault()?.Height.Value == 0);

        }

        private void HideNext()
        {
            // Hiding always takes the last visible hidable row, so the visible rows stay
            // contiguous while they shrink from the bottom.
            _hidableRows.Last(r => r.Height.Value != 0).Height = new GridLength(0, GridUnitType.Star);
        }

        private void ShowNext()
        {
            // Requires at least one visible hidable row, which the limit in HideShowButton keeps.
            RowDefinition lastValidRow = _hidableRows.Last(r => r.Height.Value != 0);
            int index = _hidableRows.IndexOf(lastValidRow);
            // If the window already reaches the final hidable row, the row revealed is the nearest
            // hidden one above it; otherwise the row just below the window is revealed.
            if (_hidableRows.Last() == lastValidRow)
                _hidableRows.Last(r => r.Height.Value == 0).Height = new GridLength(1, GridUnitType.Star);
            else
                _hidableRows[index + 1].Height = new GridLength(1, GridUnitType.Star);
        }

        private void MoveUp()
        {
            // The window of visible hidable rows is contiguous, so its first and last visible rows
            // bound it.
            RowDefinition first = _hidableRows.First(r => r.Height.Value != 0);
            RowDefinition last = _hidableRows.Last(r => r.Height.Value != 0);
            // Precondition: the first hidable row is hidden, as the enabled scroll-up button and
            // wheel check guarantee; otherwise this index would be -1.
            int index = _hidableRows.IndexOf(first) - 1;
            _hidableRows[index].Height = new GridLength(1, GridUnitType.Star);
            last.Height = new GridLength(0, GridUnitType.Star);
            CalculateCanMoveUpDown();
        }

        private void MoveDown()
        { 
            // Shifts the window down one row: its top row is hidden and the row just after its
            // bottom is shown, so the visible count is unchanged.
            RowDefinition first = _hidableRows.First(r => r.Height.Value != 0);
            RowDefinition last = _hidableRows.Last(r => r.Height.Value != 0);
            // Precondition: the last hidable row is hidden, as ScrollDownButton.IsEnabled
            // guarantees; otherwise this index would run past the list.
            int index = _hidableRows.IndexOf(last) + 1;
            first.Height = new GridLength(0, GridUnitType.Star);
            _hidableRows[index].Height = new GridLength(1, GridUnitType.Star);
            CalculateCanMoveUpDown();
        }
    }
}
