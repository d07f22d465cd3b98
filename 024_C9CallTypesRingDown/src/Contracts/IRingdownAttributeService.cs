// Moved out of 009_QuabeViaComponents/src/DialBoard/Interface.cs into the ring-down contracts, where RingDownAttributeService and its callers look for it.
using System.Collections.Generic;

namespace C9CallTypes.RingDown.Contracts
{
    public interface IRingdownAttributeService
    {
        void Setup();

        Dictionary<string, string> RingTones { get; set; }

        string DefaultRingTone { get; }

        string DefaultRingCadence { get; }
    }
}
