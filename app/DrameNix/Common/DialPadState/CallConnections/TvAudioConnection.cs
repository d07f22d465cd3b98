/*
 * TV audio connection that records its composite invoke mode and is never counted. IsActive is
 * always false and every CountConnection overload returns 0, yet it still reports the devices the
 * base class gives for it.
 */
using System.Collections.Generic;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.TvAudio.Contracts;
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public class TvAudioConnection : ConnectionBase, ITvAudioConnection
    {
        public TvAudioConnection(IConnectionUnderlying underlying, AudioDeviceTarget device, CompositeInvokeMode mode) : base(underlying, device)
        {
            InvokeMode = mode;
        }

        public CompositeInvokeMode InvokeMode { get; }

        /// <summary>
        /// Always inactive, whatever the invoke mode.
        /// </summary>
        public override bool IsActive => false;

        /// <summary>
        /// Unlike RingDownConnection, devices pass through without an IsActive check, so this
        /// connection still claims base devices while reporting inactive.
        /// </summary>
        public override IEnumerable<KeyValuePair<AudioDeviceTarget, CallType>> GetUsedDevices()
        {
            foreach (var c in base.GetUsedDevices())
            {
                yield return c;
            }
        }

        /// <summary>
        /// Returns 0 regardless of the types asked for, so totals summed across connections never
        /// include TV audio.
        /// </summary>
        public override int CountConnection(CallType[] connectionTypes)
        {
            return 0;
        }

        public override int CountConnection(CallType[] connectionTypes, IList<string> ids)
        {
            return 0;
        }

        public override int CountConnection(IList<string> ids, CallType connectionType, IList<AudioDeviceTarget> devices)
        {
            return 0;
        }

        public override string GenerateLog(string identifier)
        {
            return $"{base.GenerateLog(identifier)}. Invoke Mode: {InvokeMode}";
        }
    }
}
