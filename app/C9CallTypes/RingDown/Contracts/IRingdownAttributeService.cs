/*
 * Exposes a settable ring tone map, read-only defaults for tone and cadence, and a Setup call.
 */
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
