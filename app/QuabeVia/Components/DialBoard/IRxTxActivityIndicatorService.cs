// Stands in for IRxTxActivityIndicatorService, which no part holds: what RxTxActivityIndicatorService
// offers its callers.
namespace QuabeVia.Components.DialBoard
{
    using System;

    public interface IRxTxActivityIndicatorService
    {
        event Action<int> SpeakerMicLevelChanged;
        event Action<int> SpeakerInputLevelChanged;
        event Action<int> HandsetMicLevelChanged;
        event Action<int> HandsetMicLevelChangedR;

        void Start();

        void Stop();
    }
}
