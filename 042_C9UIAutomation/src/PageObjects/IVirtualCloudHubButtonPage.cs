// Stands in for C9UIAutomation.PageObjects.IVirtualCloudHubButtonPage, which the parts name but do not hold: written from its implementers and callers.
using C9CloudHub.Contracts;
using C9UIAutomation.Elements;
using DrameNix.Common.Automation;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System;
namespace C9UIAutomation.PageObjects
{
    public interface IVirtualCloudHubButtonPage
    {
        void Press();
        void PressAndHold();
        void Release();
    }
}
