// Stands in for the capability interfaces of C9UIAutomation.PageObjects that the page objects test themselves against
// (this is ITraderButtonSettingsHasRingSettings, ...), which the parts name but do not hold: written from those checks, which
// use no member of them.
namespace C9UIAutomation.PageObjects
{
    /// <summary>
    /// Every interface here is empty, so implementing one adds nothing to call. Its whole effect is
    /// that a type test or cast against it succeeds for the implementing page object.
    /// </summary>
    public interface ICallWellHasSignalButton
    {
    }

    public interface ICallWellSpeedDialContactHasAddButton
    {
    }

    /// <summary>
    /// The three search-result interfaces are independent, so a result may implement any mix of
    /// add, call and remove.
    /// </summary>
    public interface IGlobalSearchResultHasAddButton
    {
    }

    public interface IGlobalSearchResultHasCallButton
    {
    }

    public interface IGlobalSearchResultHasRemoveButton
    {
    }

    /// <summary>
    /// Context-panel capabilities come one control per interface, so a panel declares each control
    /// separately.
    /// </summary>
    public interface ITraderButtonContextPanelHasExtensionsComboBox
    {
    }

    public interface ITraderButtonContextPanelHasPrivacyToggleButton
    {
    }

    public interface ITraderButtonContextPanelHasReceiveCallStateComboBox
    {
    }

    public interface ITraderButtonContextPanelHasRecordingOnDemandToggleButton
    {
    }

    /// <summary>
    /// The button text capabilities are likewise separate, so a button with priority text need not
    /// have privacy or receive-call-state text.
    /// </summary>
    public interface ITraderButtonHasGetReceiveCallStateText
    {
    }

    public interface ITraderButtonHasIntercomPriorityText
    {
    }

    public interface ITraderButtonHasRingDownPriorityText
    {
    }

    public interface ITraderButtonHasRingDownPrivacyText
    {
    }

    /// <summary>
    /// No interface here extends another, so implementing a Settable interface does not imply the
    /// matching Has interface (ButtonBehavior, Label) or ExtensionNumber. Each must be implemented
    /// on its own.
    /// </summary>
    public interface ITraderButtonSettingsButtonBehaviorSettable
    {
    }

    public interface ITraderButtonSettingsDefaultNumberSetting
    {
    }

    public interface ITraderButtonSettingsExtensionNumber
    {
    }

    public interface ITraderButtonSettingsExtensionNumberSettable
    {
    }

    public interface ITraderButtonSettingsHasButtonBehavior
    {
    }

    public interface ITraderButtonSettingsHasButtonLabel
    {
    }

    public interface ITraderButtonSettingsHasConnectionRecordSetting
    {
    }

    public interface ITraderButtonSettingsHasDefaultAudioDevice
    {
    }

    public interface ITraderButtonSettingsHasFirstAndLastName
    {
    }

    public interface ITraderButtonSettingsHasFloatSetting
    {
    }

    public interface ITraderButtonSettingsHasHoldRecallSetting
    {
    }

    public interface ITraderButtonSettingsHasIsTalker
    {
    }

    public interface ITraderButtonSettingsHasPopupNotificationSetting
    {
    }

    public interface ITraderButtonSettingsHasPrioritySetting
    {
    }

    public interface ITraderButtonSettingsHasRingSettings
    {
    }

    public interface ITraderButtonSettingsHasRingVolumeSettings
    {
    }

    public interface ITraderButtonSettingsLabelSettable
    {
    }

    public interface ITraderButtonSettingsPrivacySetting
    {
    }
}
