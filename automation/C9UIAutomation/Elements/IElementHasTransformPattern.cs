/*
 * Move, resize and rotate commands, each matched by a Can flag that the UI Automation transform
 * pattern requires before the command is allowed.
 */
using System.Windows.Automation;
using System.Windows;

namespace C9UIAutomation.Elements
{
    public interface IElementHasTransformPattern
    {
        bool CanMove { get; }
        bool CanResize { get; }
        bool CanRotate { get; }
        void Move(double x, double y);
        void Resize(double width, double height);
        void Rotate(double degrees);
    }
}
