namespace QuabeVia.Components.Cdt
{
    /// <summary>
    /// Carries one leg to change; the base class ConferenceAction says which change is done.
    /// </summary>
    public class CdtConferenceChangeRequest : CdtConferenceRequestBase
    {
        // For ConferenceAction.ChangeAction, could be user, queue or button of any combination
        public ICdtExtensionAppearanceModel LegToChangeModel { get; set; }
    }
}
