/*
 * Chooses the WPF data template for the advanced settings editor from the runtime type of the
 * settings object. Each template comes from a settable property, normally assigned where the
 * selector is declared. A property left unassigned yields null for its settings type, and an item
 * matching no case also yields null.
 */
namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings;

using System.Windows;
using System.Windows.Controls;
using C9CallTypes.CloudDialTone.AdvancedSettings;
using C9CallTypes.Pbx.AdvancedSettings;
using C9CallTypes.Group.AdvancedSettings;
using C9CallTypes.Hoot.AdvancedSettings;
using C9CallTypes.Intercom.AdvancedSettings;
using C9CallTypes.RingDown.AdvancedSettings;
using C9CallTypes.ShoutDown.AdvancedSettings;

public class AdvancedSettingsTemplateSelector : DataTemplateSelector
{
    /// <summary>
    /// Shout and listen-only shout settings each get their own template, so a listen-only line can
    /// show a different editor.
    /// </summary>
    public DataTemplate ShoutdownTemplate { get; set; }

    public DataTemplate ShoutdownListenOnlyTemplate { get; set; }

    public DataTemplate RingDownTemplate { get; set; }

    public DataTemplate IntercomTemplate { get; set; }

    public DataTemplate NonMultiCastHootTemplate { get; set; }

    public DataTemplate GroupTemplate { get; set; }

    public DataTemplate PbxSpeedDialTemplate { get; set; }

    public DataTemplate PbxLineAppearanceTemplate { get; set; }

    public DataTemplate CdtSpeedDialTemplate { get; set; }

    public DataTemplate CdtLineAppearanceTemplate { get; set; }

    public DataTemplate SipDynamicIntercomTemplate { get; set; }

    /// <summary>
    /// A null item matches no type pattern and falls through to the default case; the container is
    /// not consulted at all.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // Each case is a distinct settings type; if one type derives from another, the base case
        // must come later or the derived template would never be chosen.
        switch (item)
        {
            case RingDownSettings _:
                return this.RingDownTemplate;
            case NonMultiCastHootSettings _:
                return this.NonMultiCastHootTemplate;
            case IntercomSettings _:
                return this.IntercomTemplate;
            case ShoutSettings _:
                return this.ShoutdownTemplate;
            case ShoutListenOnlySettings _:
                return this.ShoutdownListenOnlyTemplate;
            case PbxSpeedDialSettings _:
                return this.PbxSpeedDialTemplate;
            case PbxLineAppearanceSettings _:
                return this.PbxLineAppearanceTemplate;
            case GroupSettings _:
                return this.GroupTemplate;
            case CdtSpeedDialSettings _:
                return this.CdtSpeedDialTemplate;
            case CdtLineAppearanceSettings _:
                return this.CdtLineAppearanceTemplate;
            case SipDynamicIntercomSettings _:
                return this.SipDynamicIntercomTemplate;
            default:
                // Unknown settings types get no template, so the dialog shows no editor for them.
                return null;
        }
    }
}
