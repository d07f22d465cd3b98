// Stands in for the input actions of C9UIAutomation.Elements that Actions queues (KeyboardAction, ElementKeyboardAction,
// MouseAction, MouseWheelAction, TouchAction, RepeatAction, SleepAction), which the parts name but do not hold: written
// from Actions' calls. Keys, mouse buttons and the wheel go through the Windows SendInput call, touch through the
// Windows input injector.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using Windows.UI.Input.Preview.Injection;
using Keys = Win32Input.KeyCode;

namespace C9UIAutomation.Elements
{
    /// <summary>
    /// Holds either text or key codes, never both: the text constructor leaves _keyCodes null and
    /// the key constructors leave _text null. Perform picks its path by whether _text is null.
    /// </summary>
    public class KeyboardAction : IAction
    {
        private readonly string _text;
        private readonly Keys[] _keyCodes;
        private readonly KeyActionType _keyActionType;

        public KeyboardAction(string text)
        {
            _text = text;
        }

        /// <summary>
        /// A bare list of keys defaults to KeyStroke.
        /// </summary>
        public KeyboardAction(params Keys[] keyCodes) : this(KeyActionType.KeyStroke, keyCodes)
        {
        }

        public KeyboardAction(KeyActionType keyActionType, params Keys[] keyCodes)
        {
            _keyActionType = keyActionType;
            _keyCodes = keyCodes;
        }

        public virtual void Perform()
        {
            if (_text != null)
            {
                // Each character goes out as a Unicode down and up with virtual key 0, so "ab"
                // sends a down, a up, b down, b up.
                foreach (var c in _text)
                {
                    NativeInput.Key(0, c, true);
                    NativeInput.Key(0, c, false);
                }
                return;
            }

            // KeyStroke presses and releases each key before the next. Any other type except KeyUp
            // presses the keys in order and leaves them down for a later KeyUp to release.
            if (_keyActionType != KeyActionType.KeyUp)
                foreach (var key in _keyCodes)
                {
                    NativeInput.Key((ushort)key, '\0', true);
                    if (_keyActionType == KeyActionType.KeyStroke) NativeInput.Key((ushort)key, '\0', false);
                }

            // The release runs in reverse, so the keys {Ctrl, Shift, S} come up as S, Shift, Ctrl.
            if (_keyActionType == KeyActionType.KeyUp)
                for (var i = _keyCodes.Length - 1; i >= 0; i--)
                    NativeInput.Key((ushort)_keyCodes[i], '\0', false);
        }
    }

    /// <summary>
    /// Gives the element the keyboard focus, then types.
    /// </summary>
    public class ElementKeyboardAction : KeyboardAction
    {
        private readonly IElement _element;

        public ElementKeyboardAction(IElement element, string text) : base(text)
        {
            _element = element;
        }

        public ElementKeyboardAction(IElement element, params Keys[] keyCodes) : base(keyCodes)
        {
            _element = element;
        }

        public ElementKeyboardAction(IElement element, KeyActionType keyActionType, params Keys[] keyCodes) : base(keyActionType, keyCodes)
        {
            _element = element;
        }

        public override void Perform()
        {
            // SendInput delivers keys to whatever has the keyboard focus, so focusing first is
            // what sends the typing to this element.
            _element.SetFocus();
            base.Perform();
        }
    }

    /// <summary>
    /// Moves the pointer to the point (if any), presses, moves by the offset or to the target (if any), and releases,
    /// as the button action says.
    /// </summary>
    public class MouseAction : IAction
    {
        /// <summary>
        /// Each nullable step is skipped when it has no value, so one class covers moves, clicks,
        /// relative moves and drags.
        /// </summary>
        private readonly Point? _point;
        private readonly Vector? _offset;
        private readonly Point? _target;
        private readonly MouseButton _button;
        private readonly MouseButtonAction _buttonAction;

        public MouseAction(MouseButton button, MouseButtonAction buttonAction)
        {
            _button = button;
            _buttonAction = buttonAction;
        }

        public MouseAction(Point point, MouseButton button, MouseButtonAction buttonAction) : this(button, buttonAction)
        {
            _point = point;
        }

        /// <summary>
        /// A point alone moves the pointer with no press or release.
        /// </summary>
        public MouseAction(Point point) : this(point, MouseButton.Left, MouseButtonAction.None)
        {
        }

        /// <summary>
        /// An offset alone moves relative to where the cursor is when Perform runs.
        /// </summary>
        public MouseAction(Vector offset) : this(MouseButton.Left, MouseButtonAction.None)
        {
            _offset = offset;
        }

        public MouseAction(Point point, Vector offset) : this(point)
        {
            _offset = offset;
        }

        public MouseAction(Point point, MouseButton button, Vector offset, MouseButtonAction buttonAction) : this(point, button, buttonAction)
        {
            _offset = offset;
        }

        /// <summary>
        /// When the action has both Down and Up, this drags: press at the point, move to the
        /// target, release.
        /// </summary>
        public MouseAction(Point point, MouseButton button, Point target, MouseButtonAction buttonAction) : this(point, button, buttonAction)
        {
            _target = target;
        }

        public void Perform()
        {
            // The order matters: moves made between the press and the release happen with the
            // button held.
            if (_point.HasValue) NativeInput.MoveTo(_point.Value);
            if ((_buttonAction & MouseButtonAction.Down) != 0) NativeInput.Button(_button, true);
            // The offset is added to the cursor position read at this moment, after any move to
            // _point.
            if (_offset.HasValue) NativeInput.MoveTo(NativeInput.CursorPosition() + _offset.Value);
            if (_target.HasValue) NativeInput.MoveTo(_target.Value);
            if ((_buttonAction & MouseButtonAction.Up) != 0) NativeInput.Button(_button, false);
            // DoubleClick is compared for equality, not tested as a bit, and adds one more press
            // and release after the steps above.
            if (_buttonAction == MouseButtonAction.DoubleClick)
            {
                NativeInput.Button(_button, true);
                NativeInput.Button(_button, false);
            }
        }
    }

    public class MouseWheelAction : IAction
    {
        private readonly MouseWheel _wheel;
        private readonly int _clicks;

        /// <summary>
        /// Defaults to MouseWheel.WHeel, which scrolls vertically.
        /// </summary>
        public MouseWheelAction(int clicks) : this(MouseWheel.WHeel, clicks)
        {
        }

        public MouseWheelAction(MouseWheel wheel, int clicks)
        {
            _wheel = wheel;
            _clicks = clicks;
        }

        public void Perform()
        {
            // Only HWHeel scrolls horizontally; every other MouseWheel value is sent as the
            // vertical wheel.
            NativeInput.Wheel(_wheel == MouseWheel.HWHeel, _clicks);
        }
    }

    /// <summary>
    /// A touch without a point lifts the contact where the last one was put down.
    /// </summary>
    public class TouchAction : IAction
    {
        /// <summary>
        /// Static, so it is shared by every TouchAction; it stays at (0, 0) until a touch with a
        /// point runs.
        /// </summary>
        private static Point _lastPoint;
        private readonly Point? _point;
        private readonly TouchPointerAction _pointerAction;

        public TouchAction(TouchPointerAction pointerAction)
        {
            _pointerAction = pointerAction;
        }

        public TouchAction(Point point, TouchPointerAction pointerAction) : this(pointerAction)
        {
            _point = point;
        }

        public void Perform()
        {
            // The chosen point is saved even when it was reused, so a chain of touches without
            // points keeps the last given point.
            var point = _point ?? _lastPoint;
            _lastPoint = point;
            // A new injector is made and initialised for each Perform and uninitialised at the
            // end, so no touch state outlives one action apart from _lastPoint.
            var injector = InputInjector.TryCreate();
            injector.InitializeTouchInjection(InjectedInputVisualizationMode.Default);
            // DoubleTap runs the down and up checks twice; any other action runs them once.
            var times = _pointerAction == TouchPointerAction.DoubleTap ? 2 : 1;
            for (var i = 0; i < times; i++)
            {
                if ((_pointerAction & TouchPointerAction.Down) != 0)
                    Inject(injector, point, InjectedInputPointerOptions.PointerDown | InjectedInputPointerOptions.InContact | InjectedInputPointerOptions.New);
                if ((_pointerAction & TouchPointerAction.Up) != 0)
                    Inject(injector, point, InjectedInputPointerOptions.PointerUp);
            }
            injector.UninitializeTouchInjection();
        }

        private static void Inject(InputInjector injector, Point point, InjectedInputPointerOptions options)
        {
            injector.InjectTouchInput(new[]
            {
                new InjectedInputTouchInfo
                {
                    // The pointer id is always 1, so every injected touch is the same single
                    // contact.
                    PointerInfo = new InjectedInputPointerInfo
                    {
                        PointerId = 1,
                        PointerOptions = options,
                        PixelLocation = new InjectedInputPoint { PositionX = point.X, PositionY = point.Y }
                    }
                }
            });
        }
    }

    /// <summary>
    /// Performs the action until the end condition holds; the condition is checked first.
    /// </summary>
    public class RepeatAction : IAction
    {
        private readonly IAction _action;
        private readonly Func<bool> _endCondition;

        public RepeatAction(IAction action, Func<bool> endCondition)
        {
            _action = action;
            _endCondition = endCondition;
        }

        public void Perform()
        {
            // There is no pause between runs, and the loop ends only when _endCondition returns
            // true.
            while (!_endCondition())
                _action.Perform();
        }
    }

    public class SleepAction : IAction
    {
        private readonly int _milliseconds;

        public SleepAction(int milliseconds)
        {
            _milliseconds = milliseconds;
        }

        public void Perform()
        {
            // Blocks the calling thread for the whole delay.
            Thread.Sleep(_milliseconds);
        }
    }

    /// <summary>
    /// Builds one INPUT record per key or button event and sends it alone through SendInput. Cursor
    /// moves and reads go through SetCursorPos and GetCursorPos instead.
    /// </summary>
    internal static class NativeInput
    {
        private const int InputMouse = 0, InputKeyboard = 1;
        private const uint KeyUpFlag = 0x2, UnicodeFlag = 0x4, WheelFlag = 0x800, HWheelFlag = 0x1000;

        [StructLayout(LayoutKind.Sequential)]
        private struct MouseInput { public int Dx, Dy; public int MouseData; public uint Flags, Time; public IntPtr ExtraInfo; }

        [StructLayout(LayoutKind.Sequential)]
        private struct KeyboardInput { public ushort Vk, Scan; public uint Flags, Time; public IntPtr ExtraInfo; }

        /// <summary>
        /// Both members start at offset 0, so the union is as large as its bigger member,
        /// MouseInput, and one Input can hold either kind of event.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct InputUnion { [FieldOffset(0)] public MouseInput Mouse; [FieldOffset(0)] public KeyboardInput Keyboard; }

        [StructLayout(LayoutKind.Sequential)]
        private struct Input { public int Type; public InputUnion Union; }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint SendInput(uint count, Input[] inputs, int size);

        [DllImport("user32.dll")]
        private static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out Point point);

        /// <summary>
        /// The size passed is the marshalled size of one Input, which SendInput expects as the size
        /// of each record.
        /// </summary>
        private static void Send(Input input) => SendInput(1, new[] { input }, Marshal.SizeOf<Input>());

        public static void Key(ushort virtualKey, char character, bool down)
        {
            // For example, releasing a typed 'a' gives UnicodeFlag | KeyUpFlag, 0x6, while
            // pressing a virtual key with no character gives 0.
            var flags = (character != 0 ? UnicodeFlag : 0) | (down ? 0 : KeyUpFlag);
            Send(new Input { Type = InputKeyboard, Union = new InputUnion { Keyboard = new KeyboardInput { Vk = virtualKey, Scan = character, Flags = flags } } });
        }

        public static Point CursorPosition()
        {
            GetCursorPos(out var point);
            return point;
        }

        public static void MoveTo(Point point) => SetCursorPos(point.X, point.Y);

        public static void Button(MouseButton button, bool down)
        {
            // LEFTDOWN 0x2, RIGHTDOWN 0x8, MIDDLEDOWN 0x20, XDOWN 0x80; each UP flag is the DOWN flag doubled.
            uint flag = button == MouseButton.Left ? 0x2u : button == MouseButton.Right ? 0x8u : button == MouseButton.Middle ? 0x20u : 0x80u;
            // Only the X button sends MouseData 1; the other buttons send 0.
            Send(new Input { Type = InputMouse, Union = new InputUnion { Mouse = new MouseInput { Flags = down ? flag : flag << 1, MouseData = button == MouseButton.X ? 1 : 0 } } });
        }

        public static void Wheel(bool horizontal, int clicks)
        {
            // MouseData is clicks times 120, so 3 gives 360 and -2 gives -240; no position is
            // sent.
            Send(new Input { Type = InputMouse, Union = new InputUnion { Mouse = new MouseInput { Flags = horizontal ? HWheelFlag : WheelFlag, MouseData = clicks * 120 } } });
        }
    }
}
