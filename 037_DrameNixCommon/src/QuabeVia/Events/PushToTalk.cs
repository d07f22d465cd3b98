/*
 * A Prism event carrying a PushToTalkPayload that bundles a name, a talk flag, a property, dial
 * digits and a device.
 */
using Prism.Events;

namespace QuabeVia.Events;

public class PushToTalk : PubSubEvent<PushToTalkPayload>
{
}

public class PushToTalkPayload
{
    /// <summary>
    /// No argument is checked, so any string may be null; the private setters fix the values at
    /// construction.
    /// </summary>
    public PushToTalkPayload(string vcname, bool pushToTalk, string property, string dialDigits, string device)
    {
        Vcname = vcname;
        PushToTalk = pushToTalk;
        Property = property;
        DialDigits = dialDigits;
        Device = device;
    }

    public string Vcname { get; private set; }
    public bool PushToTalk { get; private set; }
    public string Property { get; private set; }
    public string DialDigits { get; private set; }
    public string Device { get; private set; }
}
