/*
 * Helpers for an Appium WindowsDriver that check for and wait on UI elements by accessibility id.
 * The Has methods make one immediate lookup, on the driver or inside an element, and turn any
 * exception into false. WaitForElementByAccessibilityId polls FindElementBy until a timeout, and
 * TaskScreenshotByAutomationId uses it to capture one element to a file.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Appium;
using OpenQA.Selenium.Appium.Windows;
using System;
using System.Text.RegularExpressions;
using System.Threading;

namespace C9Automation.Instances.Extensions
{
    public static class SessionExtensions
    {
        public static bool HasElementById(this WindowsDriver session, string elementId)
        {
            try
            {
                // FindElement throws rather than returning null when nothing matches, and the
                // catch turns that into false.
                session.FindElement(MobileBy.AccessibilityId(elementId));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool HasPageByLabel(this WindowsDriver session, string pageLabel)
        {
            if (string.IsNullOrEmpty(pageLabel))
            {
                throw new ArgumentNullException(pageLabel, "Can't find page if page name is empty or null");
            }

            try
            {
                // Pages are located by the id PageLayout_ followed by the label, so Settings gives
                // PageLayout_Settings.
                var el = session.FindElement(MobileBy.AccessibilityId($"PageLayout_{pageLabel}"));
                if (el != null)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool HasPageByLabel(this AppiumElement session, string pageLabel)
        {
            if (string.IsNullOrEmpty(pageLabel))
            {
                throw new ArgumentNullException(pageLabel, "Can't find page if page name is empty or null");
            }

            try
            {
                // Same lookup as the driver overload, but limited to descendants of the given
                // element.
                var el = session.FindElement(MobileBy.AccessibilityId($"PageLayout_{pageLabel}"));
                if (el != null)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        public static bool HasElementById(this AppiumElement session, string elementId)
        {
            try
            {
                session.FindElement(MobileBy.AccessibilityId(elementId));
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void TaskScreenshotByAutomationId(this WindowsDriver session, string automationId)
        {
            var dirtyGuidTest = new Regex(@"\s+");

            // Whitespace is removed so the id can be used as part of the file name.
            var fileNameCleaner = dirtyGuidTest.Replace(automationId, "");

            // The timeout comes from TraderInstance.DurationSetter. If the element is not found in
            // time, this throws NoSuchElementException and no file is written.
            var el = session.WaitForElementByAccessibilityId(automationId,
                TraderInstance.DurationSetter(searchForDuration: default, 30));

            var screenshot = el.GetScreenshot();
            // The GUID suffix stops repeated captures of the same element from overwriting each
            // other; the folder is fixed.
            screenshot.SaveAsFile($@"c:\tradertemp\{fileNameCleaner}_{Guid.NewGuid()}.jpg");
        }

        public static AppiumElement WaitForElementByAccessibilityId(this WindowsDriver session,
            string automationId,
            TimeSpan timeout)
        {
            return session.FindElementBy(AccessElementBy.Id, automationId, timeout);
        }

        private static AppiumElement FindElementBy(this WindowsDriver session,
            AccessElementBy target,
            string name,
            TimeSpan timeout)
        {
            // The deadline uses local wall-clock time. Each failed attempt waits 500 ms, so a 5
            // second timeout allows roughly ten attempts.
            var endTime = DateTime.Now.Add(timeout);
            while (DateTime.Now < endTime)
            {
                try
                {
                    switch (target)
                    {
                        case AccessElementBy.Id:
                            return session.FindElement(MobileBy.AccessibilityId(name));
                        case AccessElementBy.ClassName:
                            return session.FindElement(By.ClassName(name));
                        default:
                            continue;
                    }
                }
                catch (WebDriverException)
                {
                    // NoSuchElementException derives from WebDriverException, so a missing element
                    // lands here and is retried.
                    Thread.Sleep(500);
                }
            }
            // Reached only after the deadline passes; the message reports the timeout in
            // milliseconds.
            throw new NoSuchElementException($"Element with AutomationId '{name}' not found within timeout period of {timeout.TotalMilliseconds} milliseconds");
        }
    }
}
