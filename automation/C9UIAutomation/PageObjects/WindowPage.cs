/*
 * Controls a top-level window through its native handle: finds it among a process's root windows,
 * reads and sets its size and position, and shows, minimizes, maximizes or restores it. Sizes
 * exist in logical units, de-scaled for DPI, and in physical pixels, and the paired properties
 * convert through ScaleSizeForDpi and DeScaleSizeForDpi. Minimum, maximum and default sizes are
 * stored in logical units; SetWindowSize clamps to them and shifts the window back onto the
 * desktop when needed. Maximize, restore, resize and move first check that the desktop is tall
 * enough for the minimum size.
 */
using C9UIAutomation;
using C9UIAutomation.Elements;
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Automation;

namespace C9UIAutomation.PageObjects
{
    public class WindowPage : PageBase, IWindowPage
    {
        public IntPtr WindowHandle => new IntPtr(WindowElement.NativeWindowHandle);
        /// <summary>
        /// Logical size: the pixel size de-scaled on read, and scaled to pixels before
        /// SetWindowSize on write.
        /// </summary>
        public Size WindowSize
        {
            get => DeScaleSizeForDpi(GetWindowSize());
            set => SetWindowSize(ScaleSizeForDpi(value));
        }

        public Size WindowSizeInPixel
        {
            get => GetWindowSize();
            set => SetWindowSize(value);
        }

        public Point WindowPosition
        {
            get => GetWindowPosition();
            set => SetWindowPosition(value);
        }

        public Size DefaultWindowSize { get; set; }
        public Size DefaultWindowSizeInPixel
        {
            get => ScaleSizeForDpi(DefaultWindowSize);
            set => DefaultWindowSize = DeScaleSizeForDpi(value);
        }
        public Size MinimumWindowSize { get; set; }
        public Size MinimumWindowSizeInPixel
        {
            get => ScaleSizeForDpi(MinimumWindowSize);
            set => MinimumWindowSize = DeScaleSizeForDpi(value);
        }
        public Size MaximumWindowSize { get; set; }
        public Size MaximumWindowSizeInPixel
        {
            get => ScaleSizeForDpi(MaximumWindowSize);
            set => MaximumWindowSize = DeScaleSizeForDpi(value);
        }

        /// <summary>
        /// Desktop size in logical units, used as the upper bound for window size and placement.
        /// </summary>
        internal Size DeScaledDesktopSize => DeScaleSizeForDpi(ScaledDesktopSize);

        internal Size ScaledDesktopSize => Window.GetDesktopSize(WindowHandle);

        private Size ScaleSizeForDpi(Size size)
        {
            // DpiAware is only set by its initializer, so conversion always goes through the
            // Window helpers here.
            if (!DpiAware)
                return size;
            return Window.Scaled(size, WindowHandle);
        }
        private Size DeScaleSizeForDpi(Size size)
        {
            if (!DpiAware)
                return size;
            return Window.DeScaled(size, WindowHandle);
        }

        internal bool DpiAware { get; } = true;
        internal WindowPage(IWindowElement windowElement) : base(windowElement)
        {
            // Limits start at zero and the whole desktop, and the default size is the full
            // desktop, all in logical units.
            MinimumWindowSize = new Size(0, 0);
            MaximumWindowSize = DeScaledDesktopSize;
            DefaultWindowSize = MaximumWindowSize;
        }

        /// <summary>
        /// The window lookup runs before the chained constructor, so an unmatched title throws
        /// before any page state is set.
        /// </summary>
        internal WindowPage(Process process, string windowTitle, InputMode inputMode = InputMode.Mouse) : this(GetWindowElement(process, windowTitle, inputMode))
        {
        }

        internal WindowPage(Process process, InputMode inputMode = InputMode.Mouse) : this(GetWindowElement(process, inputMode))
        {
        }

        /// <summary>
        /// Looks up the process that owns the given window element by its process id.
        /// </summary>
        protected static Process GetProcess(IWindowElement windowElement)
        {
            return Process.GetProcessById(windowElement.ProcessId);
        }

        internal WindowPage(IntPtr windowHandle, InputMode inputMode) : this(new WindowElement(AutomationElement.FromHandle(windowHandle), inputMode))
        {
        }

        private static IWindowElement GetWindowElement(Process process, string windowTitle, InputMode inputMode)
        {
            // Takes the first root window whose title equals the given one exactly; FirstOrDefault
            // yields IntPtr.Zero when none matches, which throws below.
            var windowHandle = Window.GetRootWindowsOfProcess(process.Id).FirstOrDefault(handle => Window.GetWindowTitle(handle) == windowTitle);
            if (windowHandle != IntPtr.Zero)
            {
                return new WindowElement(AutomationElement.FromHandle(windowHandle), inputMode);
            }
            throw new Exception($"Could not find Window {windowTitle}");
        }

        private static IWindowElement GetWindowElement(Process process, InputMode inputMode)
        {
            // Takes the first root window whose title contains neither of two excluded strings, so
            // windows with those titles are skipped.
            var windowHandle = Window.GetRootWindowsOfProcess(process.Id).FirstOrDefault(handle => {
                var title = Window.GetWindowTitle(handle);
                return !title.Contains("Virtual CloudHub") && !title.Contains("Virtual Button Board");
            });
            if (windowHandle != IntPtr.Zero)
            {
                return new WindowElement(AutomationElement.FromHandle(windowHandle), inputMode);
            }
            throw new Exception("Could not find Trader window...");
        }

        internal Size GetWindowSize()
        {
            return Window.GetWindowSize(WindowHandle);
        }

        internal void SetWindowSize(Size size)
        {
            var currentSizeInPixels = GetWindowSize();
            // A request equal to the current pixel size does nothing, avoiding a needless move or
            // resize.
            if (currentSizeInPixels.Width == size.Width && currentSizeInPixels.Height == size.Height)
            {
                return;
            }

            // FitInDisplay returns a logical size, which is turned back into pixels before being
            // applied.
            var sizeInPixels = FitInDisplay(size);
            sizeInPixels = ScaleSizeForDpi(sizeInPixels);

            Window.SetWindowSize(WindowHandle, sizeInPixels);
        }

        /// <summary>
        /// Clamps a pixel size between the minimum and maximum sizes, converts it to logical units,
        /// and moves the top-left corner when the window would pass the desktop's right or bottom
        /// edge. For example, with a 1920-wide logical desktop, a window at X 1500 and a new width
        /// of 800 gives 1500 + 800 = 2300 &gt; 1920, so X becomes 1920 - 800 = 1120.
        /// </summary>
        private Size FitInDisplay(Size size)
        {
            var newSize = size;
            var moveTopLeft = false;
            var newTopLeft = GetWindowPosition();

            //Shrink Window size if larger than max allowed;
            newSize = new Size
            {
                Width = Math.Max(
                        Math.Min(size.Width, MaximumWindowSizeInPixel.Width),
                        MinimumWindowSizeInPixel.Width),
                Height = Math.Max(
                        Math.Min(size.Height, MaximumWindowSizeInPixel.Height),
                        MinimumWindowSizeInPixel.Height)
            };

            //Translate back to original size
            newSize = DeScaleSizeForDpi(newSize);
            var scaledDesktopSize = DeScaledDesktopSize;

            if (newTopLeft.X + newSize.Width > scaledDesktopSize.Width)
            {
                moveTopLeft = true;
                newTopLeft.X = scaledDesktopSize.Width - newSize.Width;
                // A window wider than the desktop is pinned to the left edge rather than given a
                // negative X.
                if (newTopLeft.X < 0)
                    newTopLeft.X = 0;
            }

            if (newTopLeft.Y + newSize.Height > scaledDesktopSize.Height)
            {
                moveTopLeft = true;
                newTopLeft.Y = scaledDesktopSize.Height - newSize.Height;
                if (newTopLeft.Y < 0)
                    newTopLeft.Y = 0;
            }

            // The window is moved only when an edge overflowed, before the caller changes its
            // size.
            if (moveTopLeft)
            {
                Window.SetWindowPosition(WindowHandle, newTopLeft);
            }
            return newSize;
        }

        /// <summary>
        /// Throws when the logical desktop height is below MinimumWindowSize.Height; with the
        /// default minimum of 0 this never throws.
        /// </summary>
        private void ValidateWindowSize()
        {
            var scaledDesktopSize = DeScaleSizeForDpi(ScaledDesktopSize);
            if (scaledDesktopSize.Height < MinimumWindowSize.Height)
            {
                throw new Exception($"Display size is too small to handle Trader window, reduce scaling. Display Height: {scaledDesktopSize.Height}  Minimum Window Height: {MinimumWindowSize.Height}");
            }
        }

        public Point GetWindowPosition()
        {
            return Window.GetWindowPosition(WindowHandle);
        }

        public void SetWindowPosition(Point point)
        {
            var size = Window.GetWindowSize(WindowHandle);
            // Keeps the window inside the maximum size area without going negative: with a maximum
            // width of 1920 and a window 800 wide, X 1500 becomes 1120 and X -50 becomes 0.
            var newTopLeft = new Point(
                    Math.Max(0, Math.Min(point.X, MaximumWindowSizeInPixel.Width - size.Width)),
                    Math.Max(0, Math.Min(point.Y, MaximumWindowSizeInPixel.Height - size.Height)));
            Window.SetWindowPosition(WindowHandle, newTopLeft);
        }

        public void MinimizeWindow()
        {
            Window.ShowWindow(WindowHandle, WindowShowMode.Minimize);
        }

        public void MaximizeWindow()
        {
            ValidateWindowSize();
            Window.ShowWindow(WindowHandle, WindowShowMode.ShowMaximized);
        }

        public void RestoreWindow()
        {
            ValidateWindowSize();

            //Whenever restoring the window to it's original size, make sure to shrink it if needed so it fits in the display.
            Window.SetWindowSize(WindowHandle, ScaleSizeForDpi(FitInDisplay(GetWindowSize())));

            Window.ShowWindow(WindowHandle, WindowShowMode.Restore);
        }

        public void ShowWindow(WindowShowMode windowShow)
        {
            Window.ShowWindow(WindowHandle, windowShow);
        }

        public void BringWindowToTop()
        {
            Window.BringWindowToTop(WindowHandle);
        }

        public void ResizeWindow(int width, int height)
        {
            ValidateWindowSize();

            // Resizes at the current position, passing the values straight to Window.MoveWindow
            // without clamping.
            MoveAndResizeWindow(WindowPosition.X, WindowPosition.Y, width, height);
        }

        public void MoveWindow(int x, int y)
        {
            ValidateWindowSize();
            // WindowSizeInPixel is the pixel size, matching MoveWindow which takes its values as given.
            MoveAndResizeWindow(x, y, WindowSizeInPixel.Width, WindowSizeInPixel.Height);
        }

        /// <summary>
        /// Despite taking no position, this goes through SetWindowSize, so clamping and any
        /// top-left shift from FitInDisplay apply.
        /// </summary>
        public void MoveAndResizeWindow(int width, int height)
        {
            ValidateWindowSize();
            SetWindowSize(new Size(width, height));
        }

        public void MoveAndResizeWindow(int left, int top, int width, int height)
        {
            ValidateWindowSize();
            // Values are passed as given, with no clamping to the size limits or the desktop.
            Window.MoveWindow(WindowHandle, left, top, width, height, true);
        }
    }
}
