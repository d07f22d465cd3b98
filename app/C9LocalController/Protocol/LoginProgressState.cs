#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>Holder for enum: LoginProgressState</summary>
  public enum LoginProgressState {
    /// <summary>
    /// Default value. Do not use this value.
    /// </summary>
    [pbr::OriginalName("LOGIN_PROGRESS_STATE_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// None is a real state numbered one, kept apart from Unspecified so an unset field can be told
    /// from an explicit none.
    /// </summary>
    [pbr::OriginalName("LOGIN_PROGRESS_STATE_NONE")] None = 1,
    /// <summary>
    /// Rest and/or gateway is not connected
    /// </summary>
    [pbr::OriginalName("LOGIN_PROGRESS_STATE_NOT_LOGGED_IN")] NotLoggedIn = 2,
    /// <summary>
    /// Attempting to connect to rest and/or gateway
    /// </summary>
    [pbr::OriginalName("LOGIN_PROGRESS_STATE_LOGGING_IN")] LoggingIn = 3,
    /// <summary>
    /// Rest and gateway are both connected
    /// </summary>
    [pbr::OriginalName("LOGIN_PROGRESS_STATE_LOGGED_IN")] LoggedIn = 4,
    /// <summary>
    /// User asked to log out and logout process has begun
    /// </summary>
    [pbr::OriginalName("LOGIN_PROGRESS_STATE_LOGGING_OUT")] LoggingOut = 5,
    /// <summary>
    /// Login process has been cancelled, but we are waiting for some async stuff to conclude
    /// </summary>
    [pbr::OriginalName("LOGIN_PROGRESS_STATE_CANCELLING")] Cancelling = 6,
  }

}

#endregion Designer generated code
