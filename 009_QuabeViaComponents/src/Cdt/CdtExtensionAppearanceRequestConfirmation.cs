/*
 * Pairs a reference number, fixed at construction, with the appearance it confirms, which is set
 * afterwards.
 */
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.Cdt;

public class CdtExtensionAppearanceRequestConfirmation : IIdSpecific
{
    public CdtExtensionAppearanceRequestConfirmation(string refNum)
    {
        C9RefNum = refNum;
    }

    public ICdtExtensionAppearanceModel Appearance { get; set; }

    public string C9RefNum { get; }
}
