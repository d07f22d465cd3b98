#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>Holder for enum: SymphonyLoginStatusCode</summary>
  public enum SymphonyLoginStatusCode {
    /// <summary>
    /// None is one and Success is six; both differ from Unspecified, which is what an absent field
    /// decodes to.
    /// </summary>
    [pbr::OriginalName("SYMPHONY_LOGIN_STATUS_CODE_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// No error
    /// </summary>
    [pbr::OriginalName("SYMPHONY_LOGIN_STATUS_CODE_NONE")] None = 1,
    /// <summary>
    /// Some error has occurred, but log in process has bailed
    /// </summary>
    [pbr::OriginalName("SYMPHONY_LOGIN_STATUS_CODE_TRANSIENT_ERROR")] TransientError = 2,
    /// <summary>
    /// Fatal error occurred, and attempted to reconnect with new credentials but failed
    /// </summary>
    [pbr::OriginalName("SYMPHONY_LOGIN_STATUS_CODE_FATAL_ERROR")] FatalError = 3,
    /// <summary>
    /// All reconnect attempts have failed
    /// </summary>
    [pbr::OriginalName("SYMPHONY_LOGIN_STATUS_CODE_ALL_RETRIES_FAILED")] AllRetriesFailed = 4,
    /// <summary>
    /// Login process was cancelled/aborted
    /// </summary>
    [pbr::OriginalName("SYMPHONY_LOGIN_STATUS_CODE_LOGIN_PROCESS_CANCELLED")] LoginProcessCancelled = 5,
    /// <summary>
    /// Success sits after the error codes, so a range check such as "greater than None" would not
    /// separate errors from success.
    /// </summary>
    [pbr::OriginalName("SYMPHONY_LOGIN_STATUS_CODE_SUCCESS")] Success = 6,
  }

}

#endregion Designer generated code
