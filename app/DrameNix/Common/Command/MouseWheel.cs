/*
 * Lets a Prism command bound to a mouse wheel trigger receive only the wheel delta. A
 * MouseWheelEventArgs parameter is wrapped in MyMouseWheelInfo before the command runs, and any
 * other parameter passes through unchanged.
 */
using System.Windows;
using System.Windows.Input;
using Prism.Interactivity;
using JetBrains.Annotations;

namespace DrameNix.Common.Command
{
    [PublicAPI]
    public class MouseWheelInvokeCommandAction : InvokeCommandAction
    {
        protected override void Invoke(object parameter)
        {
            if (parameter is MouseWheelEventArgs mouseEvent)
                base.Invoke(new MyMouseWheelInfo(mouseEvent.Delta));
            else
                base.Invoke(parameter);
        }
    }
    
    [PublicAPI]
    public class MyMouseWheelInfo
    {
        public int Delta { get; }
        public MyMouseWheelInfo(int delta)
        {
            Delta = delta;
        }
    }
}
