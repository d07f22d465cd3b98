/*
 * Classifies upload results: anything but Success is a failure, every failure except FailTransient
 * is permanent, and only Fail or FailFileBytesNull count as recording-specific.
 */
namespace DrameNix.Common.Components.ActivityRecord;

public static class CallRecordUploadResultExtensions
{
    public static bool IsFailure(this CallRecordUploadResult result)
    {
        return result != CallRecordUploadResult.Success;
    }

    public static bool IsPermanentFailure(this CallRecordUploadResult result)
    {
        return result.IsFailure() && result != CallRecordUploadResult.FailTransient;
    }

    public static bool IsRecordingSpecificFailure(this CallRecordUploadResult result)
    {
        return result == CallRecordUploadResult.Fail ||
               result == CallRecordUploadResult.FailFileBytesNull;
    }

}
