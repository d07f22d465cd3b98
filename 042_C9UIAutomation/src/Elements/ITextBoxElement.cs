// Stands in for C9UIAutomation.Elements.ITextBoxElement, which the parts name but do not hold: written from its implementers and callers.
using DrameNix.Common.Automation;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Automation;
using System;
namespace C9UIAutomation.Elements
{
    public interface ITextBoxElement : IElement
    {
        void Clear();
        void Click();
        void SetValue(string value);
        string Value { get; }
    }
}
