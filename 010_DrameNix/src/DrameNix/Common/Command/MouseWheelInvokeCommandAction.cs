/*
 * Invokes the bound command with a MyMouseWheelInfo holding only the wheel delta when the
 * parameter is a mouse wheel event; any other parameter passes through unchanged.
 */
using System.Windows.Input;
using Prism.Interactivity;

namespace DrameNix.Common.Command
{
    public class MouseWheelInvokeCommandAction : InvokeCommandAction
    {
        protected override void Invoke(object parameter)
        {
            if (parameter is MouseWheelEventArgs args)
            {
                base.Invoke(new MyMouseWheelInfo(args.Delta));
                return;
            }

            base.Invoke(parameter);
        }
    }

    public class MyMouseWheelInfo
    {
        public int Delta { get; }

        public MyMouseWheelInfo(int delta)
        {
            Delta = delta;
        }
    }
}
