namespace QuabeVia.Components.Cdt
{
    /// <summary>
    /// Unlike CdtConferenceChangeRequest, this takes an unsupervised on-call user rather than an
    /// extension model.
    /// </summary>
    public class CdtUnsupervisedConferenceChangeRequest : CdtConferenceRequestBase
    { 
        //For unsupervised conf, could be user or button only.
        public UnsupervisedOnCallUserBase UserToChange { get; set; }
    }
}
