/*
 * Turns touch on the app's window into mouse input while touch mode is on. A hook added once by
 * Initialize passes messages to ProcessTouchMessage. There, the first unclaimed pointer-down is
 * claimed under a private owner object and replayed through SendInput as a cursor move plus left
 * press. That pointer's movement is mirrored with SetCursorPos while several pointers are down,
 * and its release sends the left release. Mouse-button messages flagged as tablet input are
 * swallowed or routed to the release path, and only one pointer is tracked at a time in static
 * state.
 */
using C9Logging.Contracts;
using C9Theme;
using System;
using System.Windows.Interop;
using static DrameNix.Common.Wpf.TouchSupport.NativeMethods;

namespace DrameNix.Common.Wpf.TouchSupport
{
    public static class TouchSupportShell
    {
        /// <summary>
        /// The id of the primary pointer, or -1 when none. It is static, so one primary touch
        /// exists across all callers.
        /// </summary>
        private static int _trackedPointerId = -1;
        /// <summary>
        /// The identity under which the shell claims pointers in TouchSupportPointersOwner, which
        /// keeps its claims apart from those of popups and scroll viewers.
        /// </summary>
        private static readonly object ShellOwner = new();

        /// <summary>
        /// Guards Initialize so the hooks and class handlers are added only once.
        /// </summary>
        private static bool _initialized = false;

        /// <summary>
        /// This method normalizes touch input and converts it to mouse input events.
        /// It allows for the use of touch input in applications that only support mouse input.
        /// Supports multiple simultaneous pointers: only one becomes the primary (converted to SendInput),
        /// others are ignored.
        /// </summary>
        public static IntPtr ProcessTouchMessage(int msg, IntPtr wParam, ref bool handled, ILogService logService = null)
        {
            // With touch mode off, nothing is handled and the message passes on.
            if (!ScalingProvider.Instance.TouchModeEnabled)
            {
                return IntPtr.Zero;
            }

            switch (msg)
            {
                case (int)WindowsMessage.WM_POINTERDOWN:
                    handled = HandlePointerDown(wParam, logService);
                    break;
                case (int)WindowsMessage.WM_POINTERUPDATE:
                    handled = HandlePointerUpdate(wParam);
                    break;
                case (int)WindowsMessage.WM_POINTERUP:
                    handled = HandlePointerUp(wParam);
                    break;
                case (int)WindowsMessage.WM_LBUTTONDOWN:
                    {
                        long extraInfo = GetMessageExtraInfo().ToInt64();
                        const uint TabletInputFlag = 0xFF515700;
                        // Only messages whose extra info contains all bits of TabletInputFlag are
                        // treated as touch-generated.
                        if ((extraInfo & TabletInputFlag) == TabletInputFlag)
                        {
                            handled = true; // Swallow touch input, we already handled these above.
                        }
                    }
                    break;
                case (int)WindowsMessage.WM_LBUTTONUP:
                    {
                        long extraInfo = GetMessageExtraInfo().ToInt64();
                        const uint TabletInputFlag = 0xFF515700;
                        if ((extraInfo & TabletInputFlag) == TabletInputFlag)
                        {
                            // A touch-generated button-up goes through the release path, which
                            // ignores it unless the shell owns that id.
                            handled = HandlePointerUp(wParam);
                        }
                    }
                    break;
                case (int)WindowsMessage.WM_ENTERSIZEMOVE:
                    // ShowCursor keeps a display counter, so this hide and the show on exit must
                    // stay paired.
                    ShowCursor(false);
                    handled = true;
                    break;
                case (int)WindowsMessage.WM_EXITSIZEMOVE:
                    ShowCursor(true);
                    handled = true;
                    break;
                case 0x2CC: //WM_TOUCHHITTESTING
                            // Disable native touch feedback (blue dot).
                    handled = true;
                    // Answered with 1 and marked handled; this is the only case that returns a
                    // value other than zero.
                    return new IntPtr(1);
                case (int)WindowsMessage.WM_ACTIVATE:
                    // An activation change forces out the tracked touch, including a synthesized
                    // left release.
                    ReleaseTrackedPointer();
                    break;
                case (int)WindowsMessage.WM_POINTERCAPTURECHANGED:
                    {
                        // Lost capture is treated as a release, which sends the left-button up for
                        // the tracked pointer.
                        handled = HandlePointerUp(wParam);
                    }
                    break;
                default:
                    break;
            }
            return IntPtr.Zero;
        }


        internal static bool HandlePointerDown(IntPtr wParam, ILogService logService = null)
        {
            var pointerId = TouchSupportHelper.GetPointerId(wParam);

            // Pointers that a popup or scroll viewer already claimed are left to them.
            if (TouchSupportPointersOwner.IsPointerOwned(pointerId))
            {
                return false; // Don't always claim the input.
            }

            if (!TouchSupportPointersOwner.TryOwnPointer(pointerId, ShellOwner))
            {
                return false;
            }

            // A second finger is owned by the shell but not tracked; on release it is only freed
            // in HandlePointerUp's other-pointer branch.
            if (_trackedPointerId != -1)
            {
                return true;
            }
            _trackedPointerId = pointerId;

            var (success, screenX, screenY) = TouchSupportHelper.GetPointerCoordinates(wParam, logService);
            if (!success)
            {
                // Undoes the claim so that a failed coordinate read leaves no pointer owned or
                // tracked.
                TouchSupportPointersOwner.ReleasePointer(pointerId, ShellOwner);
                _trackedPointerId = -1;
                return false;
            }

            // Always send SendInput regardless of foreground status so that
            // touchscreen input works on background windows (WPF hit-testing is
            // independent of window activation).
            var moveEvent = TouchSupportHelper.CreateMouseMoveInputArgument(screenX, screenY);
            var lMouseDown = TouchSupportHelper.CreateMouseLeftDownInputArgument();
            TouchSupportHelper.SendInputs(moveEvent, lMouseDown);

            return false; // Allow other windows to receive pointer events.
        }

        private static bool HandlePointerUpdate(IntPtr wParam)
        {
            if (TouchSupportHelper.GetPointerId(wParam) != _trackedPointerId)
            {
                // Someone else's pointer.
                return false;
            }

            if (!TouchSupportPointersOwner.HasMultiplePointers())
            {
                return false; // Claim nothing, let the framework handle it.
            }

            var (success, screenX, screenY) = TouchSupportHelper.GetPointerCoordinates(wParam);
            if (!success)
            {
                return true; // We don't let go of the pointer, releasing is done by the mouse up.
            }
            // The cursor follows the finger directly, while the button pressed in
            // HandlePointerDown stays down.
            NativeMethods.SetCursorPos(screenX, screenY);

            return true; // Claim the input, we handle the mouse.
        }


        /// <summary>
        /// Ends the tracked touch: it sends the left-button release unless releaseOnly is true,
        /// then frees the pointer and clears the tracked id.
        /// </summary>
        internal static bool HandlePointerUp(IntPtr wParam, bool releaseOnly = false)
        {
            var pointerId = TouchSupportHelper.GetPointerId(wParam);

            if (!TouchSupportPointersOwner.IsPointerOwnedBy(pointerId, ShellOwner))
            {
                return false;
            }

            // A pointer the shell owns but does not track is only released, with no click.
            if (pointerId != _trackedPointerId)
            {
                TouchSupportPointersOwner.ReleasePointer(pointerId, ShellOwner);
                return false; // Some other window owns these events.
            }

            if (!releaseOnly)
            {
                TouchSupportHelper.SendInputs(TouchSupportHelper.CreateMouseLeftUpInputArgument());
            }

            TouchSupportPointersOwner.ReleasePointer(pointerId, ShellOwner);
            _trackedPointerId = -1;

            return true; // Claim the input, we handle the mouse.
        }

        /// <summary>
        /// Used on activation: if a touch is still down, it sends the left release so the
        /// synthesized button is not left pressed, then frees the pointer.
        /// </summary>
        private static void ReleaseTrackedPointer()
        {
            if (_trackedPointerId == -1)
            {
                return;
            }

            TouchSupportHelper.SendInputs(TouchSupportHelper.CreateMouseLeftUpInputArgument());
            TouchSupportPointersOwner.ReleasePointer(_trackedPointerId, ShellOwner);
            _trackedPointerId = -1;
        }

        public static bool IsCursorVisible()
        {
            return TouchSupportHelper.IsCursorVisible();
        }

        public static void TryCloseVirtualKeyboard()
        {
            TouchSupportHelper.TryCloseVirtualKeyboard();
        }

        public static void OnMouseMoveRestoreCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            e.Handled = TouchSupportHelper.TryRestoreCursorOnMouseMove(e);
        }

        /// <summary>
        /// Later calls return at once even for a different HwndSource, so only the first source
        /// gets the hook.
        /// </summary>
        public static void Initialize(HwndSource source)
        {
            if (_initialized)
            {
                return;
            }
            _initialized = true;

            TouchSupportHelper.AddTabletModeHook(source);
            source.AddHook(TouchMessageHook);
            source.DpiChanged += TouchSupportHelper.OnDisplaySettingsChanged;
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += TouchSupportHelper.OnDisplaySettingsChanged;
            // Class handlers cover every TextBox instance: keyboard focus, preview mouse down and
            // unload are each routed to a helper method.
            System.Windows.EventManager.RegisterClassHandler(typeof(System.Windows.Controls.TextBox), System.Windows.UIElement.GotKeyboardFocusEvent, new System.Windows.Input.KeyboardFocusChangedEventHandler(TouchSupportHelper.OnTextBoxGotKeyboardFocus));
            System.Windows.EventManager.RegisterClassHandler(typeof(System.Windows.Controls.TextBox), System.Windows.UIElement.PreviewMouseDownEvent, new System.Windows.Input.MouseButtonEventHandler(TouchSupportHelper.OnTextBoxPreviewMouseDown));
            System.Windows.EventManager.RegisterClassHandler(typeof(System.Windows.Controls.TextBox), System.Windows.FrameworkElement.UnloadedEvent, new System.Windows.RoutedEventHandler(TouchSupportHelper.OnTextBoxUnloaded));
        }

        /// <summary>
        /// hwnd and lParam go unused; ProcessTouchMessage reads only the message id and wParam, and
        /// gets no log service here.
        /// </summary>
        internal static IntPtr TouchMessageHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return ProcessTouchMessage(msg, wParam, ref handled);
        }
    }
}
