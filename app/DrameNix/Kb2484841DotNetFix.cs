/*
 * Uses reflection to reach WPF's internal ContextLayoutManager for a given dispatcher and keep a
 * handle on its AutomationEvents list, along with that list's private _count and _head fields and
 * its Remove method. All of these lookups happen once, in the constructor, and every later member
 * reads or changes the live list through them. Once an element is hooked, each GotFocus removes as
 * many head items as the list held when the handler started, logs each failure and carries on.
 */
namespace DrameNix;

using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;

using C9Logging.Contracts;


public class Kb2484841DotNetFix
{
    public Kb2484841DotNetFix(Dispatcher dispatcher, ILogService logService)
    {
        this._logService = logService;

        // Get ContextLayoutManager from dispatcher
        object contextLayoutManager = Assembly
            .GetAssembly(typeof(ContentElement))
            .GetType("System.Windows.ContextLayoutManager")
            .GetMethod("From", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, new object[] { dispatcher });

        // save automation events and AutomationEvents structure fields
        PropertyInfo automationEventsProperty = contextLayoutManager
            .GetType()
            .GetProperty("AutomationEvents", BindingFlags.Instance | BindingFlags.NonPublic);

        this._automationEvents = automationEventsProperty.GetValue(contextLayoutManager, null);

        this._countFieldInfo = this._automationEvents.GetType()
            .GetField("_count", BindingFlags.NonPublic | BindingFlags.Instance);

        this._headfieldInfo = this._automationEvents.GetType()
            .GetField("_head", BindingFlags.NonPublic | BindingFlags.Instance);

        this._removeMethodInfo = this._automationEvents.GetType()
            .GetMethod("Remove", BindingFlags.NonPublic | BindingFlags.Instance);
    }

    /// <summary>
    /// Read afresh on each access, so it gives the list's current length rather than a cached
    /// value.
    /// </summary>
    private int LayoutListCount => (int) this._countFieldInfo!.GetValue(this._automationEvents)!;

    private object? AutomationEventsHeadItem => this._headfieldInfo!.GetValue(this._automationEvents);

    public void RemoveAutomationEventItem(object? item)
    {
        this._removeMethodInfo!.Invoke(this._automationEvents, new[] { item });
    }

    public void RemoveAutomationEvents()
    {
        // The count is taken once, before the loop; the loop then removes whatever is at the head
        // that many times, so 3 entries mean three Remove calls.
        int layoutListCount = this.LayoutListCount;
        Exception? exception = default;

        if (layoutListCount is 0)
            return;

        this._logService.Info($"KB2484841 .Net Fix Detected {layoutListCount} Automation Events, attempting to remove events");

        while (layoutListCount-- > 0)
        {
            try
            {
                this.RemoveAutomationEventItem(this.AutomationEventsHeadItem);
            }
            catch (Exception e)
            {
                this._logService.Error("KB2484841 .Net Fix Detected Automation Event which was unsuccessfully removed, attempting to continue");
                // Only the most recent exception is kept and reported once after the loop; earlier
                // failures show only as the per-item error line.
                exception = e;
            }
        }

        if (exception != null)
            this._logService.Error("KB2484841 .Net Fix Detected one or more Automation Events which were unsuccessfully removed: " + exception);
    }

    public void ApplyFix(FrameworkElement frameworkElement)
    {
        // Each call adds another handler, so hooking the same element twice runs the removal twice
        // on every focus.
        frameworkElement.GotFocus += this.FrameworkElementGotFocus;
    }

    private void FrameworkElementGotFocus(object sender, RoutedEventArgs e)
    {
        this.RemoveAutomationEvents();
    }

    private readonly object? _automationEvents;
    private readonly FieldInfo? _countFieldInfo;
    private readonly FieldInfo? _headfieldInfo;
    private readonly MethodInfo? _removeMethodInfo;
    private readonly ILogService _logService;
}
