// Stands in for C9UIAutomation.Elements.IMultiComboBoxListItemElement, which the parts name but do not hold: written from its implementers and callers.
using Keys = Win32Input.KeyCode;
using DrameNix.Common.Automation;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Automation;
using System;
namespace C9UIAutomation.Elements
{
    public interface IMultiComboBoxListItemElement : IElement
    {
        void Check(bool check = true);
        bool Checked { get; }
    }
}
