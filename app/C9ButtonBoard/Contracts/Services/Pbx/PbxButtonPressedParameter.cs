/*
 * Settable bundle of the call model, contact id, extension, instance id, index and mute flag
 * passed with a PBX button press.
 */
using C9CallTypes.Pbx.Contracts;

namespace C9ButtonBoard.Contracts.Services.Pbx
{
    public class PbxButtonPressedParameter
    {
        public IPbxCallItem CallModel { get; set; }
        public string ContactId { get; set; }
        public string Extension { get; set; }
        public int InstanceId { get; set; }
        public int Index { get; set; }
        public bool Mute { get; set; }
    }
}
