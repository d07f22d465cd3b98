/*
 * Gives a ScrollViewer finger scrolling with inertia while leaving scroll bar touches and touches
 * on interactive children to WPF. A pointer-down inside the viewer claims the pointer in
 * TouchSupportPointersOwner and starts a polling timer that turns movement past a 25 px threshold
 * into scrolling and a smoothed velocity. The pointer-up then starts a decaying inertia timer,
 * catches a running fling, or replays the touch as a mouse click. State per ScrollViewer lives in
 * a static dictionary until RemoveScrollViewer stops its timers and frees its pointer.
 */
using System;
using System.Windows;
using System.Collections.Concurrent;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace DrameNix.Common.Wpf.TouchSupport
{
    public static class TouchSupportScrollViewer
    {
        /// <summary>
        /// This is the interval of both timers and also the multiplier from velocity to scroll
        /// distance: 2 px/ms moves 16 px per tick.
        /// </summary>
        private const uint ScrollRefreshRateMs = 8;
        /// <summary>
        /// Compared with dx*dx + dy*dy to avoid a square root; a move of 15 by 20 px reaches 625
        /// and starts the drag.
        /// </summary>
        private const uint DragThresholdPixelsSquared = 25 * 25;
        /// <summary>
        /// Applied as velocity * 1000, so 0.015 px/ms is the cutoff both for starting and for
        /// ending inertia.
        /// </summary>
        private const double DragMinVelocityPixelsPerSecond = 15;
        /// <summary>
        /// From the 5 px/ms cap, about 114 ticks, near 0.9 s at 8 ms, pass before velocity drops
        /// under 0.015 px/ms.
        /// </summary>
        private const double InertiaDecelerationFactor = 0.95;
        /// <summary>
        /// Caps the smoothed velocity in either direction, so one tick never scrolls more than 40
        /// px.
        /// </summary>
        private const double InertiaMaxVelocityPixelsPerMs = 5;
        private static readonly ConcurrentDictionary<ScrollViewer, ScrollState> ScrollStates = new();

        /// <summary>
        /// The scroll bar is fixed when the entry is created, and later calls do not replace it;
        /// null means a concurrent add won and the caller declines the message.
        /// </summary>
        private static ScrollState GetOrSetScrollState(ScrollViewer scrollViewer, ScrollBar verticalScrollBar)
        {
            if (!ScrollStates.TryGetValue(scrollViewer, out var state))
            {
                state = new ScrollState { VerticalScrollBar = verticalScrollBar };
                if (!ScrollStates.TryAdd(scrollViewer, state))
                {
                    return null;
                }
            }
            return state;
        }

        /// <summary>
        /// Entries are removed only here, so without this call the dictionary keeps the viewer's
        /// state, timers and pointer ownership.
        /// </summary>
        public static void RemoveScrollViewer(ScrollViewer scrollViewer)
        {
            if (!ScrollStates.TryRemove(scrollViewer, out var state))
            {
                return;
            }
            ReleasePointerOwnership(scrollViewer, state);
            StopScrollPolling(state);
            StopInertia(state);
        }

        public static IntPtr ProcessTouchMessage(int msg, IntPtr wParam, ref bool handled, ScrollViewer scrollViewer, ScrollBar verticalScrollBar)
        {
            switch (msg)
            {
                case (int)NativeMethods.WindowsMessage.WM_POINTERDOWN:
                    handled = HandlePointerDown(wParam, scrollViewer, verticalScrollBar);
                    break;
                case (int)NativeMethods.WindowsMessage.WM_POINTERUP:
                    handled = HandlePointerUp(wParam, scrollViewer, verticalScrollBar);
                    break;
                case (int)NativeMethods.WindowsMessage.WM_ACTIVATE:
                case (int)NativeMethods.WindowsMessage.WM_POINTERCAPTURECHANGED:
                    {
                        // Frees the pointer this viewer owns under the wParam id; a tracked drag
                        // is also dropped and polling ended.
                        handled = TouchSupportPointersOwner.ReleasePointer(TouchSupportHelper.GetPointerId(wParam), scrollViewer);
                        if (ScrollStates.TryGetValue(scrollViewer, out var state) && state.TrackedPointerId != -1)
                        {
                            ReleasePointerOwnership(scrollViewer, state);
                            StopScrollPolling(state);
                            // A zero velocity ends a running inertia timer on its next tick, since
                            // 0 stays under the minimum.
                            state.VelocityPixelsPerMs = 0;
                        }
                    }
                    break;
                default:
                    break;
            }
            return IntPtr.Zero;
        }

        private static bool HandlePointerDown(IntPtr wParam, ScrollViewer scrollViewer, ScrollBar scrollBar)
        {
            var pointerId = TouchSupportHelper.GetPointerId(wParam);
            var (success, screenX, screenY) = TouchSupportHelper.GetPointerCoordinates(wParam, log: null);
            if (!success)
            {
                return false;
            }

            // If the pointer is out of scroll bounds, return false.
            if (!scrollViewer.IsPointInsideElement(screenX, screenY))
            {
                return false;
            }

            // A pointer already claimed by another owner stays with that owner, so only one owner
            // handles a touch.
            if (TouchSupportPointersOwner.IsPointerOwned(pointerId))
            {
                return false;
            }

            var state = GetOrSetScrollState(scrollViewer, scrollBar);
            if (state == null)
            {
                return false;
            }

            // Extra fingers during a tracked touch are swallowed without being owned.
            if (state.TrackedPointerId != -1)
            {
                return true;
            }

            // Touches on the vertical scroll bar are left unhandled for WPF.
            if (state.IsPointOverScrollBar(screenX, screenY))
            {
                return false;
            }

            // If inertia is in progress, stop it and claim this interaction.
            // Otherwise, check for interactive children that should handle their own pointer input.
            if (state.InertiaTimer == null && scrollViewer.IsPointOverInteractiveChild(screenX, screenY))
            {
                return false;
            }

            if (!TouchSupportPointersOwner.TryOwnPointer(pointerId, scrollViewer))
            {
                return false;
            }

            // With content scrolling on, offsets are in items, while the drag math produces
            // pixels.
            if (scrollViewer.CanContentScroll)
            {
                // Dynamically set to smooth scrolling for WPF listboxes.
                var itemsControl = scrollViewer.FindItemsControlParent();
                if (itemsControl != null)
                {
                    // Inside an ItemsControl the scroll unit is switched to Pixel instead, so
                    // CanContentScroll can stay on.
                    if (VirtualizingPanel.GetScrollUnit(itemsControl) != ScrollUnit.Pixel)
                    {
                        VirtualizingPanel.SetScrollUnit(itemsControl, ScrollUnit.Pixel);
                    }
                }
                else
                {
                    // For other scrollviewers, lets just stop content scrolling.
                    scrollViewer.CanContentScroll = false;
                }
            }


            // Only the timer stops here; the kept velocity lets a release without a drag be read
            // as catching the fling.
            StopInertiaTimer(state);

            // Track this pointer
            state.TrackedPointerId = pointerId;
            state.DownScreenX = screenX;
            state.DownScreenY = state.PreviousY = screenY;
            state.PreviousTimestamp = Environment.TickCount;
            state.IsDragging = false;

            // With no scrollable height no polling runs, so IsDragging stays false and the release
            // is treated as a tap.
            if (scrollViewer.ScrollableHeight > 0)
            {
                StartScrollPolling(scrollViewer, state);
            }

            return true;
        }

        private static bool HandlePointerUp(IntPtr wParam, 
                                            ScrollViewer scrollViewer, 
                                            ScrollBar scrollBar)
        {
            var pointerId = TouchSupportHelper.GetPointerId(wParam);
            // Only pointers this viewer owns are handled here.
            if (!TouchSupportPointersOwner.IsPointerOwnedBy(pointerId, scrollViewer))
            {
                return false;
            }

            var state = GetOrSetScrollState(scrollViewer, scrollBar);
            if (state == null)
            {
                // Gives the pointer back when the state race was lost, so the registry does not
                // keep holding it.
                TouchSupportPointersOwner.ReleasePointer(pointerId, scrollViewer);
                return false;
            }

            var (success, screenX, screenY) = TouchSupportHelper.GetPointerCoordinates(wParam, log: null);
            if (!success)
            {
                ReleasePointerOwnership(scrollViewer, state);
                return false;
            }

            // The owned pointer is not the tracked one, so both ids are released and the message
            // is swallowed.
            if (pointerId != state.TrackedPointerId)
            {
                TouchSupportPointersOwner.ReleasePointer(pointerId, scrollViewer);
                ReleasePointerOwnership(scrollViewer, state);
                return true;
            }

            // Polling stops before the velocity is read, so no tick can alter it.
            StopScrollPolling(state);

            if (state.IsDragging)
            {
                // Start inertia if we have enough velocity
                if (Math.Abs(state.VelocityPixelsPerMs * 1000) > DragMinVelocityPixelsPerSecond && scrollViewer.ScrollableHeight > 0)
                {
                    StartInertia(scrollViewer, state);
                }
                else
                {
                    state.VelocityPixelsPerMs = 0;
                }
                ReleasePointerOwnership(scrollViewer, state);
                return true; // Swallow the drag input.
            }
            // Velocity is left over from a fling caught at pointer-down; the touch only stops it,
            // with no click.
            if (Math.Abs(state.VelocityPixelsPerMs) > 0)
            {
                // Passively scrolling, do nothing and let it decelerate.
                StopInertia(state);
                ReleasePointerOwnership(scrollViewer, state);
                return true;
            }

            // It's a tap, so we simulate a mouse event at the appropriate location.
            var moveEvent = TouchSupportHelper.CreateMouseMoveInputArgument(screenX, screenY);
            var lMouseDown = TouchSupportHelper.CreateMouseLeftDownInputArgument();
            var lMouseUp = TouchSupportHelper.CreateMouseLeftUpInputArgument();
            // One SendInputs call moves the cursor to the release point, then presses and releases
            // the left button.
            TouchSupportHelper.SendInputs(moveEvent, lMouseDown, lMouseUp);
            ReleasePointerOwnership(scrollViewer, state);
            return true;
        }

        private static void ReleasePointerOwnership(ScrollViewer scrollViewer, ScrollState state)
        {
            if (state.TrackedPointerId != -1)
            {
                TouchSupportPointersOwner.ReleasePointer(state.TrackedPointerId, scrollViewer);
                state.TrackedPointerId = -1;
            }
        }

        private static void StartScrollPolling(ScrollViewer scrollViewer, ScrollState state)
        {
            // A fresh timer is made at Input priority on each pointer-down, and StopScrollPolling
            // drops it.
            state.ScrollPollingTimer = new DispatcherTimer(DispatcherPriority.Input)
            {
                Interval = TimeSpan.FromMilliseconds(ScrollRefreshRateMs)
            };

            state.ScrollPollingTimer.Tick += (_, _) =>
            {
                // The timer ends itself when another path has already released the pointer.
                if (state.TrackedPointerId == -1)
                {
                    StopScrollPolling(state);
                    return;
                }

                NativeMethods.POINTER_INFO pointerInfo = default;
                // If the pointer can't be read, this tick is skipped and the timer keeps running.
                if (!NativeMethods.GetPointerInfo(state.TrackedPointerId, ref pointerInfo))
                {
                    return;
                }

                var currentScreenX = pointerInfo.ptPixelLocation.X;
                var currentScreenY = pointerInfo.ptPixelLocation.Y;
                var now = Environment.TickCount;

                // Below the threshold, PreviousY and the timestamp follow the finger, so wobble
                // before the drag adds no velocity.
                if (!state.IsDragging)
                {
                    var dx = currentScreenX - state.DownScreenX;
                    var dy = currentScreenY - state.DownScreenY;
                    if (dx * dx + dy * dy < DragThresholdPixelsSquared)
                    {
                        state.PreviousY = currentScreenY;
                        state.PreviousTimestamp = now;
                        return;
                    }
                    state.IsDragging = true;
                }

                // Scrolls by the smoothed velocity from earlier ticks, before this sample is
                // folded in.
                var pixelsToScroll = state.VelocityPixelsPerMs * ScrollRefreshRateMs;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + pixelsToScroll);

                var timeDelta = now - state.PreviousTimestamp;
                if (timeDelta > 0)
                {
                    // The delta is positive when the finger moves up, which scrolls the content
                    // down. Example: 16 px up in 8 ms is 2 px/ms; from 0 the average becomes 0 *
                    // 0.6 + 2 * 0.4 = 0.8 px/ms.
                    var deltaY = state.PreviousY - currentScreenY;
                    var pixelsPerMs = (double)deltaY / timeDelta;

                    // Exponential moving average to smooth velocity.
                    var smoothingFactor = 0.6; // Smooth past instead of current: 0 - 1.
                                               // At around 5, the inertia start being too high and the framerate can't keep up.
                    state.VelocityPixelsPerMs = Math.Max(-InertiaMaxVelocityPixelsPerMs, Math.Min(InertiaMaxVelocityPixelsPerMs,
                    state.VelocityPixelsPerMs * smoothingFactor + pixelsPerMs * (1 - smoothingFactor)));
                }

                state.PreviousY = currentScreenY;
                state.PreviousTimestamp = now;
            };

            state.ScrollPollingTimer.Start();
        }

        private static void StopScrollPolling(ScrollState state)
        {
            if (state.ScrollPollingTimer == null)
            {
                return;
            }
            state.ScrollPollingTimer.Stop();
            state.ScrollPollingTimer = null;
        }

        private static void StartInertia(ScrollViewer scrollViewer, ScrollState state)
        {
            // Runs at Render priority, and the lambda captures this scrollViewer.
            state.InertiaTimer = new DispatcherTimer(DispatcherPriority.Render)
            {
                Interval = TimeSpan.FromMilliseconds(ScrollRefreshRateMs)
            };

            state.InertiaTimer.Tick += (_, _) =>
            {
                // Decelerate smoothly.
                state.VelocityPixelsPerMs *= InertiaDecelerationFactor;

                // Decay runs first, so the tick that falls below 0.015 px/ms ends the fling
                // without scrolling.
                if (Math.Abs(state.VelocityPixelsPerMs * 1000) < DragMinVelocityPixelsPerSecond)
                {
                    StopInertia(state);
                    return;
                }

                var pixelsToScroll = state.VelocityPixelsPerMs * ScrollRefreshRateMs;
                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + pixelsToScroll);
            };

            state.InertiaTimer.Start();
        }

        /// <summary>
        /// Leaves the velocity intact, unlike StopInertia, which HandlePointerDown relies on to
        /// tell a fling catch from a tap.
        /// </summary>
        private static void StopInertiaTimer(ScrollState state)
        {
            if (state.InertiaTimer == null)
            {
                return;
            }

            state.InertiaTimer.Stop();
            state.InertiaTimer = null;
        }

        private static void StopInertia(ScrollState state)
        {
            StopInertiaTimer(state);
            state.VelocityPixelsPerMs = 0;
        }

        /// <summary>
        /// Per-viewer touch state shared by the message handlers and timer ticks. A
        /// TrackedPointerId of -1 means no touch is tracked, and a non-null timer field means that
        /// phase is active.
        /// </summary>
        private sealed class ScrollState
        {
            internal ScrollBar VerticalScrollBar;
            internal int DownScreenX;
            internal int DownScreenY;
            internal int PreviousY;
            internal long PreviousTimestamp;
            internal double VelocityPixelsPerMs;
            internal bool IsDragging;
            internal DispatcherTimer ScrollPollingTimer;
            internal DispatcherTimer InertiaTimer;
            internal int TrackedPointerId = -1;

            /// <summary>
            /// Returns false when no scroll bar was supplied; otherwise it hit-tests the screen
            /// point against the bar.
            /// </summary>
            public bool IsPointOverScrollBar(int screenX, int screenY)
            {
                var scrollBar = VerticalScrollBar;
                if (scrollBar == null)
                {
                    return false;
                }
                return scrollBar.IsPointInsideElement(screenX, screenY);
            }
        }
    }
}
