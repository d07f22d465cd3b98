// Stands in for C9Automation.Instances.ITraderInstance, which the parts name but do not hold: written from its implementers and callers.
using System.Diagnostics;
using OpenQA.Selenium.Appium.Windows;
namespace C9Automation.Instances
{
    public interface ITraderInstance
    {
        Process Process { get; }
        void Quit();
        void SelectTraderWindowSize(TraderWindowSize windowSize);
        WindowsDriver Session { get; }
    }
}
