using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.CloudDialTone.Connection
{
    /// <summary>
    /// Links an appearance to the request that asked for it, by the request's DORBEDEX reference.
    /// </summary>
    public class CdtExtensionAppearanceRequestConfirmation : IIdSpecific
    {
        public CdtExtensionAppearanceRequestConfirmation(string refNum)
        {
            C9RefNum = refNum;
        }
        public ICdtExtensionAppearanceModel Appearance { get; set; }
        public string C9RefNum { get; }
    }
}
