/*
 * Conference request that names the leg model to change, on top of the shared id, action and leg
 * one model.
 */
using C9CallTypes.CloudDialTone.Contracts;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtConferenceChangeRequest : CdtConferenceRequestBase
    {
        public ICdtExtensionAppearanceModel LegToChangeModel { get; set; }
    }
}
