/*
 * Represents a call toast notification with a uint Id, title, button label, caller, extension,
 * number and DateTime call time, plus a Remove action.
 */
using System;

namespace C9UIAutomation.PageObjects
{
    public interface ITraderToastNotification
    {
        uint Id { get; }
        string Title { get; }
        string ButtonLabel { get; }
        string Caller { get; }
        string Extension { get; }
        string Number { get; }
        DateTime CallTime { get; }

        void Remove();
    }
}
