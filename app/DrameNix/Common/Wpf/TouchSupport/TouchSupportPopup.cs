/*
 * Adds finger scrolling and taps to a popup from raw pointer window messages. A pointer-down
 * claims the pointer in TouchSupportPointersOwner and, when the ScrollViewer can scroll, starts a
 * polling timer that reads the pointer position, waits for the drag threshold, scrolls and keeps a
 * smoothed velocity. A pointer-up ends polling, then does one of three things: it hands that
 * velocity to a decaying inertia timer, stops a running fling, or replays a tap as a synthesized
 * mouse move, left press and left release. State per popup stays in a static dictionary until
 * RemovePopup stops its timers and frees its pointer.
 */
using System;
using System.Windows;
using System.Collections.Concurrent;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace DrameNix.Common.Wpf.TouchSupport
{
    public static class TouchSupportPopup
    {
        /// <summary>
        /// Both timers tick at this interval, and each tick moves the content by velocity times
        /// this value, so 2 px/ms scrolls 16 px per tick.
        /// </summary>
        private const uint ScrollRefreshRateMs = 8;
        /// <summary>
        /// Squared so the polling tick can compare dx*dx + dy*dy without a square root; a move of
        /// 15 by 20 px gives exactly 625 and counts as a drag.
        /// </summary>
        private const uint DragThresholdPixelsSquared = 25 * 25;
        /// <summary>
        /// Compared against velocity * 1000, so the cutoff is 0.015 px/ms: faster releases start
        /// inertia, and inertia stops once it decays below it.
        /// </summary>
        private const double DragMinVelocityPixelsPerSecond = 15;
        /// <summary>
        /// Inertia multiplies velocity by this each tick; from the 5 px/ms cap it takes about 114
        /// ticks, roughly 0.9 s at 8 ms, to fall under 0.015 px/ms.
        /// </summary>
        private const double InertiaDecelerationFactor = 0.95;
        private const double InertiaMaxVelocityPixelsPerMs = 5;
        /// <summary>
        /// Keyed by Popup instance; entries stay until RemovePopup, and the timer lambdas capture
        /// the entry, so their timers are stopped there.
        /// </summary>
        private static readonly ConcurrentDictionary<Popup, PopupState> PopupStates = new();

        /// <summary>
        /// Returns the existing state or creates one bound to this scrollViewer; an existing entry
        /// keeps its first ScrollViewer. Null means TryAdd lost to a concurrent add, and the
        /// callers then decline the message.
        /// </summary>
        private static PopupState GetOrSetPopupState(Popup popup, System.Windows.Controls.ScrollViewer scrollViewer)
        {
            if (!PopupStates.TryGetValue(popup, out var state))
            {
                state = new PopupState { ScrollViewer = scrollViewer };
                if (!PopupStates.TryAdd(popup, state))
                {
                    return null;
                }
            }
            return state;
        }

        public static void RemovePopup(Popup popup)
        {
            if (!PopupStates.TryRemove(popup, out var state))
            {
                return;
            }
            ReleasePointerOwnership(popup, state);
            StopScrollPolling(state);
            StopInertia(state);
        }

        public static IntPtr ProcessTouchMessage(int msg, IntPtr wParam, ref bool handled, Popup popup, System.Windows.Controls.ScrollViewer scrollViewer)
        {
            switch (msg)
            {
                case (int)NativeMethods.WindowsMessage.WM_POINTERDOWN:
                    handled = HandlePointerDown(wParam, popup, scrollViewer);
                    break;
                case (int)NativeMethods.WindowsMessage.WM_POINTERUP:
                    handled = HandlePointerUp(wParam, popup, scrollViewer);
                    break;
                case (int)NativeMethods.WindowsMessage.WM_ACTIVATE:
                case (int)NativeMethods.WindowsMessage.WM_POINTERCAPTURECHANGED:
                    {
                        handled = TouchSupportPointersOwner.ReleasePointer(TouchSupportHelper.GetPointerId(wParam), popup);
                        // If a touch is being tracked, it is dropped and polling ends.
                        if (PopupStates.TryGetValue(popup, out var state) && state.TrackedPointerId != -1)
                        {
                            ReleasePointerOwnership(popup, state);
                            StopScrollPolling(state);
                            // Zeroing velocity also ends a running inertia timer, because its next
                            // tick decays 0, finds it under the minimum and calls StopInertia.
                            state.VelocityPixelsPerMs = 0;
                        }
                    }
                    break;
                default:
                    break;
            }
            return IntPtr.Zero;
        }

        private static bool HandlePointerDown(IntPtr wParam, Popup popup, System.Windows.Controls.ScrollViewer scrollViewer)
        {
            var pointerId = TouchSupportHelper.GetPointerId(wParam);
            var (success, screenX, screenY) = TouchSupportHelper.GetPointerCoordinates(wParam, log: null);
            if (!success)
            {
                return false;
            }

            if (TouchSupportPointersOwner.IsPointerOwned(pointerId))
            {
                return false;
            }

            var state = GetOrSetPopupState(popup, scrollViewer);
            if (state == null)
            {
                return false;
            }

            if (state.TrackedPointerId != -1)
            {
                return true;
            }
            if (!TouchSupportPointersOwner.TryOwnPointer(pointerId, popup))
            {
                return false;
            }

            // With content scrolling on, offsets are in items; turning it off makes
            // ScrollToVerticalOffset work in the pixels the drag math produces.
            if (scrollViewer != null && scrollViewer.CanContentScroll)
            {
                scrollViewer.CanContentScroll = false;
            }

            // Only the timer stops here. The velocity is kept, so if this touch ends without a
            // drag, HandlePointerUp sees a nonzero value and treats it as catching the fling
            // rather than as a tap.
            StopInertiaTimer(state);

            // Track this pointer
            state.TrackedPointerId = pointerId;
            state.DownScreenX = screenX;
            state.DownScreenY = state.PreviousY = screenY;
            state.PreviousTimestamp = Environment.TickCount;
            state.IsDragging = false;

            if (scrollViewer != null && scrollViewer.ScrollableHeight > 0)
            {
                StartScrollPolling(popup, state);
            }

            return true;
        }

        private static bool HandlePointerUp(IntPtr wParam, 
                                            Popup popup,
                                            System.Windows.Controls.ScrollViewer scrollViewer)
        {
            var pointerId = TouchSupportHelper.GetPointerId(wParam);
            if (!TouchSupportPointersOwner.IsPointerOwnedBy(pointerId, popup))
            {
                return false;
            }

            var state = GetOrSetPopupState(popup, scrollViewer);
            if (state == null)
            {
                TouchSupportPointersOwner.ReleasePointer(pointerId, popup);
                return false;
            }

            var (success, screenX, screenY) = TouchSupportHelper.GetPointerCoordinates(wParam, log: null);
            if (!success)
            {
                ReleasePointerOwnership(popup, state);
                return false;
            }

            if (pointerId != state.TrackedPointerId)
            {
                // We owned the pointer and gave it up during our tracking, e.g. a dialog opened.
                TouchSupportPointersOwner.ReleasePointer(pointerId, popup);
                ReleasePointerOwnership(popup, state);
                return true;
            }

            // Polling stops before the branches read VelocityPixelsPerMs, so no later tick can
            // change it.
            StopScrollPolling(state);

            if (state.IsDragging)
            {
                // Start inertia if we have enough velocity
                if (Math.Abs(state.VelocityPixelsPerMs * 1000) > DragMinVelocityPixelsPerSecond && scrollViewer != null && scrollViewer.ScrollableHeight > 0)
                {
                    StartInertia(scrollViewer, state);
                }
                else
                {
                    state.VelocityPixelsPerMs = 0;
                }
                ReleasePointerOwnership(popup, state);
                return true; // Swallow the drag input.
            }
            // This touch did not drag, but velocity is left over from a fling interrupted at
            // pointer-down; the touch only stops it and is swallowed instead of clicking.
            if (Math.Abs(state.VelocityPixelsPerMs) > 0)
            {
                // Passively scrolling, do nothing and let it decelerate.
                StopInertia(state);
                ReleasePointerOwnership(popup, state);
                return true;
            }

            // It's a tap, so we simulate a mouse event at the appropriate location.
            var moveEvent = TouchSupportHelper.CreateMouseMoveInputArgument(screenX, screenY);
            var lMouseDown = TouchSupportHelper.CreateMouseLeftDownInputArgument();
            var lMouseUp = TouchSupportHelper.CreateMouseLeftUpInputArgument();
            // One SendInputs call moves the cursor to the release point before pressing and
            // releasing the left button.
            TouchSupportHelper.SendInputs(moveEvent, lMouseDown, lMouseUp);
            ReleasePointerOwnership(popup, state);
            return true;
        }

        private static void ReleasePointerOwnership(Popup popup, PopupState state)
        {
            if (state.TrackedPointerId != -1)
            {
                TouchSupportPointersOwner.ReleasePointer(state.TrackedPointerId, popup);
                state.TrackedPointerId = -1;
            }
        }

        private static void StartScrollPolling(Popup popup, PopupState state)
        {
            state.ScrollPollingTimer = new DispatcherTimer(DispatcherPriority.Input)
            {
                Interval = TimeSpan.FromMilliseconds(ScrollRefreshRateMs)
            };

            state.ScrollPollingTimer.Tick += (_, _) =>
            {
                if (state.TrackedPointerId == -1)
                {
                    StopScrollPolling(state);
                    return;
                }

                NativeMethods.POINTER_INFO pointerInfo = default;
                if (!NativeMethods.GetPointerInfo(state.TrackedPointerId, ref pointerInfo))
                {
                    return;
                }

                var currentScreenX = pointerInfo.ptPixelLocation.X;
                var currentScreenY = pointerInfo.ptPixelLocation.Y;
                var now = Environment.TickCount;

                // Until the finger has moved 25 px from the down point, PreviousY and the
                // timestamp follow it, so that early wobble adds nothing to the velocity.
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

                var scrollViewer = state.ScrollViewer;
                if (scrollViewer != null)
                {
                    // Content moves by the smoothed velocity, not the raw finger delta, and uses
                    // the value from earlier ticks before this sample is folded in.
                    var pixelsToScroll = state.VelocityPixelsPerMs * ScrollRefreshRateMs;
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + pixelsToScroll);
                }

                var timeDelta = now - state.PreviousTimestamp;
                if (timeDelta > 0)
                {
                    // The delta is positive when the finger moves up, which scrolls the content
                    // down. Example: 16 px up in 8 ms is 2 px/ms; from a velocity of 0 the average
                    // becomes 0 * 0.6 + 2 * 0.4 = 0.8 px/ms, within the ±5 clamp.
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

        private static void StopScrollPolling(PopupState state)
        {
            if (state.ScrollPollingTimer == null)
            {
                return;
            }
            state.ScrollPollingTimer.Stop();
            state.ScrollPollingTimer = null;
        }

        private static void StartInertia(System.Windows.Controls.ScrollViewer scrollViewer, PopupState state)
        {
            // Runs at Render priority; the lambda scrolls the scrollViewer passed in here rather
            // than the one stored in the state.
            state.InertiaTimer = new DispatcherTimer(DispatcherPriority.Render)
            {
                Interval = TimeSpan.FromMilliseconds(ScrollRefreshRateMs)
            };

            state.InertiaTimer.Tick += (_, _) =>
            {
                // Decelerate smoothly.
                state.VelocityPixelsPerMs *= InertiaDecelerationFactor;

                // Decay is applied before the check, so the tick that drops under 0.015 px/ms ends
                // the fling without a final scroll.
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

        private static void StopInertiaTimer(PopupState state)
        {
            if (state.InertiaTimer == null)
            {
                return;
            }

            state.InertiaTimer.Stop();
            state.InertiaTimer = null;
        }

        private static void StopInertia(PopupState state)
        {
            StopInertiaTimer(state);
            state.VelocityPixelsPerMs = 0;
        }

        /// <summary>
        /// Mutable per-popup touch state, written by message handlers and timer ticks. A
        /// TrackedPointerId of -1 means no touch is tracked, and a non-null timer field means that
        /// phase is running.
        /// </summary>
        private sealed class PopupState
        {
            internal System.Windows.Controls.ScrollViewer ScrollViewer;
            internal int DownScreenX;
            internal int DownScreenY;
            internal int PreviousY;
            internal long PreviousTimestamp;
            internal double VelocityPixelsPerMs;
            internal bool IsDragging;
            internal DispatcherTimer ScrollPollingTimer;
            internal DispatcherTimer InertiaTimer;
            internal int TrackedPointerId = -1;
        }
    }
}
