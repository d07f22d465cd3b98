/*
 * Defines a Prism event whose payload bundles a Vcname, a push-to-talk flag, a property, dial
 * digits and a device. The constructor stores every value as given, nulls included. The properties
 * have private setters, so the payload cannot change after publishing.
 */
using System;
using Prism.Events;

namespace QuabeVia.Events
{
    public class PushToTalk : PubSubEvent<PushToTalkPayload>
    {
    }

    public class PushToTalkPayload
    {
        public PushToTalkPayload(string vcname, bool pushToTalk, string property, string dialDigits, string device)
        {
            Vcname = vcname;
            PushToTalk = pushToTalk;
            Property = property;
            DialDigits = dialDigits;
            Device = device;
        }

        public String Vcname { get; private set; }

        public Boolean PushToTalk { get; private set; }

        public String Property { get; private set; }

        public String DialDigits { get; private set; }

        public String Device { get; private set; }
    }
}
