/*
 * Declares a fluent builder for keyboard and mouse input: every step returns IActions so calls
 * chain, and the Perform inherited from IAction carries the chain out. Most steps come in
 * overloads aimed at an IElement, a Point, raw x and y coordinates, or no target at all.
 * SliderElement subclasses build their value-changing input this way, combining clicks, key
 * presses, drags and wheel turns with Repeat.
 */
using System;
using System.Drawing;
using Win32Input;

namespace C9UIAutomation.Elements
{
    public interface IActions : IAction
    {
        /// <summary>
        /// Key steps accept either text or KeyCode values, each with or without a target element.
        /// </summary>
        IActions SendKeys(IElement element, string keys);
        IActions SendKeys(IElement element, params KeyCode[] keyCodes);
        IActions SendKeys(string keys);
        IActions SendKeys(params KeyCode[] keyCodes);
        IActions KeyDown(IElement element, string keys);
        IActions KeyDown(IElement element, params KeyCode[] keyCodes);
        IActions KeyDown(string keys);
        IActions KeyDown(params KeyCode[] keyCodes);
        IActions KeyUp(IElement element, string keys);
        IActions KeyUp(IElement element, params KeyCode[] keyCodes);
        IActions KeyUp(string keys);
        IActions KeyUp(params KeyCode[] keyCodes);
        IActions Click();
        IActions Click(Point point);
        IActions Click(int x, int y);
        IActions Click(IElement element);
        /// <summary>
        /// ClickAndHold keeps the button down until a later Release; the vertical slider drag holds
        /// the thumb, repeats small moves, then releases.
        /// </summary>
        IActions ClickAndHold();
        IActions ClickAndHold(Point point);
        IActions ClickAndHold(int x, int y);
        IActions ClickAndHold(IElement element);
        IActions Release();
        IActions ContextClick();
        IActions ContextClick(Point point);
        IActions ContextClick(int x, int y);
        IActions ContextClick(IElement element);
        IActions DoubleClick();
        IActions DoubleClick(Point point);
        IActions DoubleClick(int x, int y);
        IActions DoubleClick(IElement element);
        IActions MoveTo(Point point);
        IActions MoveTo(int x, int y);
        IActions MoveTo(IElement element);
        IActions MoveTo();
        /// <summary>
        /// Offsets are relative and come as a Vector or as dx and dy.
        /// </summary>
        IActions MoveByOffset(Vector vector);
        IActions MoveByOffset(int dx, int dy);
        IActions MoveByOffset(IElement element, Vector vector);
        IActions MoveByOffset(IElement element, int dx, int dy);
        IActions DragAndDropToOffset(Point point, Vector vector);
        IActions DragAndDropToOffset(int x, int y, int dx, int dy);
        IActions DragAndDropToOffset(IElement element, Vector vector);
        IActions DragAndDropToOffset(Vector vector);
        IActions DragAndDropToOffset(IElement element, int dx, int dy);
        IActions DragAndDropToOffset(int dx, int dy);
        IActions DragAndDrop(Point point, Point target);
        IActions DragAndDrop(int sourceX, int sourceY, int targetX, int targetY);
        IActions DragAndDrop(IElement element, IElement target);
        IActions DragAndDrop(IElement target);
        /// <summary>
        /// The vertical slider passes 1 to raise its value and -1 to lower it.
        /// </summary>
        IActions MouseWheelRotate(int clicks);
        IActions MouseWheelRotate(IElement element, int clicks);
        IActions MouseHWheelRotate(int clicks);
        IActions MouseHWheelRotate(IElement element, int clicks);
        /// <summary>
        /// The slider strategies pass an endCondition that stops the repetition once the target is
        /// reached or the value stops changing.
        /// </summary>
        IActions Repeat(IAction action, Func<bool> endCondition);
        IActions SendCombinationKeys(params KeyCode[] keyCodes);
    }
}
