/*
 * Keeps a button pad inside a grid scrollable when space is short, by collapsing some of its rows
 * to zero height and moving a window of visible rows up or down. Every change to the attached
 * properties, and attaching itself, runs Setup, which hooks the inner grid's resize, the host's
 * mouse wheel and the two scroll buttons, picks the rows that may be hidden and then recalculates
 * row heights. Calculate restores default heights and decides how many hidable rows fit;
 * HideShowButton, HideNext and ShowNext adjust that count, while MoveUp and MoveDown shift the
 * block. CalculateCanMoveUpDown then enables a scroll button only while rows remain hidden on its
 * side.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.DialBoard
{
    public class ButtonPadManagementBehavior : Behavior<Grid>
    {
        /// <summary>
        /// Chooses between two row layouts: rows 1 to 5 hidable at 80 pixels each, or only rows 3
        /// and 4 at 120 pixels each.
        /// </summary>
        public static readonly DependencyProperty IsEnterpriseProperty = DependencyProperty.Register("IsEnterprise", typeof(bool), typeof(ButtonPadManagementBehavior), new PropertyMetadata(false, IsEnterpriseChanged));

        /// <summary>
        /// Only compact mode shows the scroll buttons, hides row 0 and lets rows be hidden or
        /// scrolled.
        /// </summary>
        public static readonly DependencyProperty IsCompactModeProperty = DependencyProperty.Register("IsCompactMode", typeof(bool), typeof(ButtonPadManagementBehavior), new PropertyMetadata(false, PropertyChangedCallback));
        public static readonly DependencyProperty ScrollUpButtonProperty = DependencyProperty.Register("ScrollUpButton", typeof(Button), typeof(ButtonPadManagementBehavior), new PropertyMetadata(null, ScrollUpButtonChanged));
        public static readonly DependencyProperty ScrollDownButtonProperty = DependencyProperty.Register("ScrollDownButton", typeof(Button), typeof(ButtonPadManagementBehavior), new PropertyMetadata(null, ScrollDownButtonChanged));
        public static readonly DependencyProperty InnerGridProperty = DependencyProperty.Register("InnerGrid", typeof(Grid), typeof(ButtonPadManagementBehavior), new PropertyMetadata(null, InnerGridChanged));

        /// <summary>
        /// Grid height at the last redistribution, used to skip work when a size event leaves the
        /// height unchanged.
        /// </summary>
        private double _previousHeight;

        /// <summary>
        /// The contiguous range of grid rows that may be collapsed; the visible ones always form
        /// one unbroken block within it.
        /// </summary>
        private List<RowDefinition> _hidableRows;

        private static void IsEnterpriseChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is ButtonPadManagementBehavior container)
            {
                container.Setup();
            }
        }

        public bool IsEnterprise
        {
            get { return (bool)GetValue(IsEnterpriseProperty); }
            set { SetValue(IsEnterpriseProperty, value); }
        }

        private static void PropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is ButtonPadManagementBehavior container)
            {
                container.OnModeChanged((bool)e.OldValue, (bool)e.NewValue);
            }
        }

        public bool IsCompactMode
        {
            get { return (bool)GetValue(IsCompactModeProperty); }
            set { SetValue(IsCompactModeProperty, value); }
        }

        private static void ScrollUpButtonChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is ButtonPadManagementBehavior container)
            {
                container.Setup();
            }
        }

        public Button ScrollUpButton
        {
            get { return (Button)GetValue(ScrollUpButtonProperty); }
            set { SetValue(ScrollUpButtonProperty, value); }
        }

        private static void ScrollDownButtonChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is ButtonPadManagementBehavior container)
            {
                container.Setup();
            }
        }

        public Button ScrollDownButton
        {
            get { return (Button)GetValue(ScrollDownButtonProperty); }
            set { SetValue(ScrollDownButtonProperty, value); }
        }

        private static void InnerGridChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is ButtonPadManagementBehavior container)
            {
                container.Setup();
            }
        }

        public Grid InnerGrid
        {
            get { return (Grid)GetValue(InnerGridProperty); }
            set { SetValue(InnerGridProperty, value); }
        }

        /// <summary>
        /// Rebuilds the layout only when the mode really flips.
        /// </summary>
        private void OnModeChanged(bool oldValue,
            bool newValue)
        {
            if (oldValue != newValue)
            {
                Setup();
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
            {
                Setup();
            }
        }

        private void Setup()
        {
            // Nothing is wired until all four parts are present, so properties may be set in any
            // order.
            if (AssociatedObject != null && InnerGrid != null && ScrollUpButton != null && ScrollDownButton != null)
            {
                // Removing each handler before adding it means repeated Setup calls leave one
                // subscription per event.
                InnerGrid.SizeChanged -= OnSizeChanged;
                InnerGrid.SizeChanged += OnSizeChanged;
                AssociatedObject.PreviewMouseWheel -= AssociatedObjectOnPreviewMouseWheel;
                AssociatedObject.PreviewMouseWheel += AssociatedObjectOnPreviewMouseWheel;
                ScrollUpButton.Click -= ScrollUpButtonOnClick;
                ScrollUpButton.Click += ScrollUpButtonOnClick;
                ScrollDownButton.Click -= ScrollDownButtonOnClick;
                ScrollDownButton.Click += ScrollDownButtonOnClick;


                // Rows 1 to 5 of the inner grid become hidable.
                if (IsEnterprise)
                {
                    _hidableRows =
                        InnerGrid
                            .RowDefinitions
                            .Skip(1)
                            .Take(5)
                            .ToList();
                }
                else
                {
                    // Only rows 3 and 4 become hidable, so the inner grid needs at least five rows
                    // here.
                    _hidableRows =
                        new List<RowDefinition>
                        {
                            InnerGrid.RowDefinitions[3],
                            InnerGrid.RowDefinitions[4],
                        };
                }

                // Passing true resets every row to its default, so hiding starts again from a
                // fully shown block.
                Calculate(true);
            }
        }

        private void AssociatedObjectOnPreviewMouseWheel(object sender,
            MouseWheelEventArgs e)
        {
            // Outside compact mode the wheel is left alone.
            if (IsCompactMode == false) return;

            // Wheel deltas between -19 and 19 are ignored; scrolling happens only while the
            // matching button is enabled, which keeps MoveUp and MoveDown from stepping past
            // either end of the hidable rows.
            if (e.Delta <= -20
                && ScrollDownButton.IsEnabled)
            {
                MoveDown();
            }
            else if (e.Delta >= 20
                     && ScrollUpButton.IsEnabled)
            {
                MoveUp();
            }
        }

        private void ScrollDownButtonOnClick(object sender,
            RoutedEventArgs e)
        {
            MoveDown();
        }

        private void ScrollUpButtonOnClick(object sender,
            RoutedEventArgs e)
        {
            MoveUp();
        }

        private void OnSizeChanged(object sender,
            SizeChangedEventArgs e)
        {
            Calculate(false);
        }

        private void Calculate(bool resetRowDefinitions)
        {
            // A grid with no rows is left untouched.
            if (InnerGrid.RowDefinitions.Count == 0) return;
            // The height maps cover indexes 0 to 8, so resetting expects the grid to have no more
            // than nine rows.
            if (resetRowDefinitions)
            {
                foreach (var row in InnerGrid.RowDefinitions)
                {
                    SetRowToDefaultHeight(row);
                }
            }

            if (IsEnterprise == false)
            {
                // Row 8 grows with the grid as filler: at 540 pixels it gets 540 / 180 - 1 = 2
                // stars, and below 180 pixels the result is negative and clamped to 0.
                var emptyRowHeight = System.Math.Max(InnerGrid.ActualHeight / 180 - 1, 0);
                InnerGrid.RowDefinitions[8].Height =
                    new GridLength(emptyRowHeight,
                        GridUnitType.Star);
            }
            // The height check below means repeated size events at the same height keep the
            // current scroll position.
            if (IsCompactMode)
            {
                ScrollUpButton.Visibility = Visibility.Visible;
                ScrollDownButton.Visibility = Visibility.Visible;
                // Rows are redistributed after a reset or when the height has actually changed, so
                // size events that leave the height the same keep the user's scroll position.
                if ((resetRowDefinitions || _previousHeight != InnerGrid.ActualHeight)
                    && IsCompactMode)
                {
                    _previousHeight = InnerGrid.ActualHeight;
                    HideShowButton();
                }
            }
            else
            {
                // Zeroing the stored height makes the next compact calculation redistribute rows
                // at any nonzero height.
                _previousHeight = 0;
                ScrollUpButton.Visibility = Visibility.Collapsed;
                ScrollDownButton.Visibility = Visibility.Collapsed;
            }
        }

        private void SetRowToDefaultHeight(RowDefinition row)
        {
            // The row's position in the grid is the key into the height maps.
            var index = InnerGrid.RowDefinitions.IndexOf(row);
            if (IsEnterprise)
            {
                row.Height = MenuRowHeightMapEnterprise[index];
            }
            else
            {
                row.Height = MenuRowHeightMapNonEnterprise[index];
            }

            // This overrides the map value, so a reset in compact mode always leaves row 0
            // collapsed.
            if (IsCompactMode && index == 0)
            {
                //Hide the dial pad for compact mode
                row.Height = new GridLength(0, GridUnitType.Pixel);
            }
        }

        private void SetRowToInvisibleHeight(RowDefinition row)
        {
            row.Height = new GridLength(0, GridUnitType.Pixel);
        }

        /// <summary>
        /// A new map is built on each access; eight star rows share the space and row 8 sizes to
        /// its content.
        /// </summary>
        private static Dictionary<int, GridLength> MenuRowHeightMapEnterprise
        {
            get
            {
                return new Dictionary<int, GridLength>
                {
                    {0,new GridLength(1, GridUnitType.Star)},
                    {1,new GridLength(1, GridUnitType.Star)},
                    {2,new GridLength(1, GridUnitType.Star)},
                    {3,new GridLength(1, GridUnitType.Star)},
                    {4,new GridLength(1, GridUnitType.Star)},
                    {5,new GridLength(1, GridUnitType.Star)},
                    {6,new GridLength(1, GridUnitType.Star)},
                    {7,new GridLength(1, GridUnitType.Star)},
                    {8,new GridLength(0, GridUnitType.Auto)},
                };
            }
        }

        /// <summary>
        /// Zero-star rows take no space, so in this layout only rows 3, 4, 6, 7 and 8 take any
        /// height by default.
        /// </summary>
        private static Dictionary<int, GridLength> MenuRowHeightMapNonEnterprise
        {
            get
            {
                return new Dictionary<int, GridLength>
                {
                    {0,new GridLength(0, GridUnitType.Star)},
                    {1,new GridLength(0, GridUnitType.Star)},
                    {2,new GridLength(0, GridUnitType.Star)},
                    {3,new GridLength(1, GridUnitType.Star)},
                    {4,new GridLength(1, GridUnitType.Star)},
                    {5,new GridLength(0, GridUnitType.Star)},
                    {6,new GridLength(1, GridUnitType.Star)},
                    {7,new GridLength(1, GridUnitType.Star)},
                    {8,new GridLength(1, GridUnitType.Star)},
                };
            }
        }

        private void HideShowButton()
        {
            // At most 5 or 2 rows can be visible, each needing 80 or 120 pixels.
            var maxCount = IsEnterprise ? 5 : 2;
            var heightToCount = IsEnterprise ? 80 : 120;

            // At least one row always stays visible. For example, 250 pixels in enterprise mode
            // gives floor(3.125) = 3 shown and 2 to hide; 100 pixels otherwise gives floor(0.83) =
            // 0, which is raised to 1.
            var shownButtonCount = System.Math.Max(System.Math.Min(System.Math.Floor(InnerGrid.ActualHeight / heightToCount), maxCount), 1);
            var shouldHideButtonCount = maxCount - shownButtonCount;
            // Any row whose height value is zero counts as hidden, since the default hidable
            // heights are nonzero.
            var hideHasBeenOperatedCount = _hidableRows.Count(r => r.Height.Value == 0);
            if (shouldHideButtonCount > hideHasBeenOperatedCount)
            {
                var loopCount = shouldHideButtonCount - hideHasBeenOperatedCount;
                // Hiding always removes the last visible row, shrinking the block from the bottom.
                while (loopCount-- > 0)
                {
                    HideNext();
                }
            }
            // Showing grows the block downward, or upward once the bottom is reached, so it stays
            // contiguous.
            if (shouldHideButtonCount < hideHasBeenOperatedCount)
            {
                var loopCount = hideHasBeenOperatedCount - shouldHideButtonCount;
                while (loopCount-- > 0)
                {
                    ShowNext();
                }
            }
            // The scroll buttons are updated after every redistribution.
            CalculateCanMoveUpDown();
        }

        private void CalculateCanMoveUpDown()
        {
            // At least one row is always visible here, so these lookups find a row.
            var firstVisible = _hidableRows.First(r => r.Height.Value != 0);

            var lastVisible = _hidableRows.Last(r => r.Height.Value != 0);

            var minCheck = IsEnterprise ? 1 : 3;
            var maxCheck = IsEnterprise ? 5 : 4;
            // Row 1 or 3 is the first hidable row and row 5 or 4 the last; a button is disabled
            // when the visible block already touches its end.
            ScrollUpButton.IsEnabled = InnerGrid.RowDefinitions.IndexOf(firstVisible) != minCheck;
            ScrollDownButton.IsEnabled = InnerGrid.RowDefinitions.IndexOf(lastVisible) != maxCheck;



        }

        private void HideNext()
        {
            // Collapses the bottom row of the visible block.
            var lastVisible = _hidableRows.Last(r => r.Height.Value != 0);

            SetRowToInvisibleHeight(lastVisible);
        }

        private void ShowNext()
        {
            var lastVisible = _hidableRows.Last(r => r.Height.Value != 0);
            var indexOfLastVisible = _hidableRows.IndexOf(lastVisible);
            // When the block already ends at the last hidable row, the nearest hidden row above it
            // is restored instead; otherwise the row just below the block is restored.
            if (_hidableRows.Last() == lastVisible)
            {
                var lastInvisible = _hidableRows.Last(r => r.Height.Value == 0);
                SetRowToDefaultHeight(lastInvisible);
            }
            else
            {
                var removed = _hidableRows[indexOfLastVisible + 1];
                SetRowToDefaultHeight(removed);
            }
        }

        private void MoveUp()
        {
            var firstVisible = _hidableRows.First(r => r.Height.Value != 0);
            var lastVisible = _hidableRows.Last(r => r.Height.Value != 0);
            // Shows the row just above the block and hides its bottom row, so the block moves up
            // one row at the same size. This needs a hidden row above the block, which the enabled
            // scroll-up button ensures.
            var indexOfFirstVisible = _hidableRows.IndexOf(firstVisible) - 1;
            SetRowToDefaultHeight(_hidableRows[indexOfFirstVisible]);
            SetRowToInvisibleHeight(lastVisible);
            CalculateCanMoveUpDown();
        }

        private void MoveDown()
        {
            var firstVisible = _hidableRows.First(r => r.Height.Value != 0);
            var lastVisible = _hidableRows.Last(r => r.Height.Value != 0);
            // The mirror of MoveUp: hides the top row and shows the row just below the block, so a
            // hidden row must exist below it.
            var indexOfLastVisible = _hidableRows.IndexOf(lastVisible) + 1;
            SetRowToInvisibleHeight(firstVisible);
            SetRowToDefaultHeight(_hidableRows[indexOfLastVisible]);
            CalculateCanMoveUpDown();
        }
    }
}
