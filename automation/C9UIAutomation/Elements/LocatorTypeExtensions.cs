// Stands in for the LocatorType extension ToAutomationProperty of C9UIAutomation.Elements, which Element's searches call
// but the parts do not hold: the property that each kind of locator matches its reference against.
using System;
using System.Windows.Automation;

namespace C9UIAutomation.Elements
{
    public static class LocatorTypeExtensions
    {
        public static AutomationProperty ToAutomationProperty(this LocatorType locatorType)
        {
            switch (locatorType)
            {
                case LocatorType.Id:
                case LocatorType.AutomationId:
                    return AutomationElement.AutomationIdProperty;
                case LocatorType.Name:
                    return AutomationElement.NameProperty;
                case LocatorType.ClassName:
                    return AutomationElement.ClassNameProperty;
                case LocatorType.LocalizedControlType:
                    return AutomationElement.LocalizedControlTypeProperty;
                default:
                    throw new ArgumentOutOfRangeException(nameof(locatorType), locatorType, "no automation property for this locator");
            }
        }
    }
}
