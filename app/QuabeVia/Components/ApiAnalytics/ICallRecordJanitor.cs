/*
 * Declares a call-record janitor that is initialized with a recording path.
 */
namespace QuabeVia.Components.ApiAnalytics
{
    public interface ICallRecordJanitor
    {
        void Initialize(string recordingPath);
    }
}
