/*
 * Conference request naming the unsupervised on-call user to change.
 */
using C9CallTypes.CloudDialTone.Services;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtUnsupervisedConferenceChangeRequest : CdtConferenceRequestBase
    {
        public UnsupervisedOnCallUserBase UserToChange { get; set; }
    }
}
