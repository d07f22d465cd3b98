// Stands in for C9Automation.Instances.ITraderInstancePool, which the parts name but do not hold: written from its implementers and callers.
using C9Automation.ConfigurationManagement;
using C9Automation.Services.ActivityRecordMonitor;
using Microsoft.Extensions.Configuration;
using OpenQA.Selenium.Appium.Windows;
using OpenQA.Selenium.Appium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System;
namespace C9Automation.Instances
{
    public interface ITraderInstancePool
    {
        IAutomationConfiguration Configuration { get; }
        ITraderInstance GetLoggedOutTraderInstance();
        void ReturnTraderInstance(bool canBeReused, ITraderInstance instance, bool quitSession = true);
        void ReturnTraderInstances(bool canBeReused, params ITraderInstance[] instances);
        void TerminateActiveInstances();
        void TerminatePoolInstances();
    }
}
