/*
 * Picks the DataTemplate for a dial board item by testing the item's runtime type against a fixed
 * list of models and view models. It returns the template property paired with the first match.
 * Items that match nothing, including null, fall through to EmptyTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.Models;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.Pbx;
using C9CallTypes.Group.Contracts;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Hoot;
using C9CallTypes.RingDown;
using C9CallTypes.ShoutDown;
using C9CallTypes.TvAudio;
using CdtExtensionAppearanceModel = C9CallTypes.CloudDialTone.CdtExtensionAppearanceModel;
using CdtSpeedDialModel = C9CallTypes.CloudDialTone.CdtSpeedDialModel;
using CdtBoxOnExtensionAppearanceModel = C9CallTypes.CloudDialTone.CdtBoxOnExtensionAppearanceModel;
using IPbxSpeedDialViewModel = C9CallTypes.Pbx.Contracts.IPbxSpeedDialViewModel;

namespace QuabeVia.Components.DialBoard.Button
{
  public class ButtonTemplateSelector : DataTemplateSelector
  {
    public DataTemplate CdtLineAppearanceTemplate { get; set; }
    public DataTemplate CdtBoxOnTemplate { get; set; }
    public DataTemplate ShoutdownTemplate { get; set; }
    public DataTemplate RingdownTemplate { get; set; }
    public DataTemplate IntercomTemplate { get; set; }
    public DataTemplate NonMultiCastHootTemplate { get; set; }
    public DataTemplate GroupTemplate { get; set; }
    public DataTemplate EmptyTemplate { get; set; }
    public DataTemplate BroadcastTemplate { get; set; }
    public DataTemplate TVAudioBroadcastTemplate { get; set; }
    public DataTemplate PbxLineAppearanceTemplate { get; set; }
    public DataTemplate PbxSpeedDialTemplate { get; set; }
    public DataTemplate CdtSpeedDialTemplate { get; set; }
    public DataTemplate SipIntercomTemplate { get; set; }
    public DataTemplate PendingButtonTemplate { get; set; }

    /// <summary>
    /// When an item fits more than one check, order decides the result because the first match
    /// returns. For example, an item implementing both IIntercomViewModelBase and IGroupDialPadItem
    /// would get IntercomTemplate. A template property left unassigned makes this return null for
    /// its type.
    /// </summary>
    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      if (item is CdtExtensionAppearanceModel)
        return CdtLineAppearanceTemplate;

      if (item is CdtSpeedDialModel)
        return CdtSpeedDialTemplate;

      if (item is ShoutDownViewModel)
        return ShoutdownTemplate;

      if (item is CdtBoxOnExtensionAppearanceModel)
        return CdtBoxOnTemplate;

      if (item is RingDownViewModel)
        return RingdownTemplate;

      // Interface checks catch every implementing view model, so a concrete type listed below an
      // interface it also implements never reaches its own branch.
      if (item is IIntercomViewModelBase)
        return IntercomTemplate;

      if (item is NonMultiCastHootViewModel)
        return NonMultiCastHootTemplate;

      if (item is IGroupDialPadItem)
        return GroupTemplate;

      // IMulticastClient is checked before TvAudioViewModel, so a TV audio view model that also
      // implemented it would get BroadcastTemplate.
      if (item is IMulticastClient)
        return BroadcastTemplate;

      if (item is TvAudioViewModel)
        return TVAudioBroadcastTemplate;

      if (item is IPbxExtensionAppearanceViewModel)
        return PbxLineAppearanceTemplate;

      if (item is IPbxSpeedDialViewModel)
        return PbxSpeedDialTemplate;

      if (item is ISipDynamicIntercomSpeedDialModel)
        return SipIntercomTemplate;

      if (item is IPendingButton)
        return PendingButtonTemplate;

      return EmptyTemplate;
    }
  }
}
