// Stands in for C9UIAutomation.Elements.IContextMenuElement, which the parts name but do not hold: written from its implementers and callers.
using DrameNix.Common.Automation;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Automation;
using System;
using Keys = Win32Input.KeyCode;
namespace C9UIAutomation.Elements
{
    public interface IContextMenuElement : IElement
    {
        void SendKeys(string keys);
        void SendKeys(Keys keyCode);
    }
}
