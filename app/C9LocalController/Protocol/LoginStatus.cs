#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>Holder for enum: LoginStatus</summary>
  public enum LoginStatus {
    /// <summary>
    /// Unspecified is zero and never serialised, so receivers see it whenever a sender leaves the
    /// status unset.
    /// </summary>
    [pbr::OriginalName("LOGIN_STATUS_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// Not logged in to either the gateway or rest server
    /// </summary>
    [pbr::OriginalName("LOGIN_STATUS_LOGGED_OFF")] LoggedOff = 1,
    /// <summary>
    /// We have logged into the rest server but not the gateway
    /// </summary>
    [pbr::OriginalName("LOGIN_STATUS_LOGGED_IN_REST")] LoggedInRest = 2,
    /// <summary>
    /// The gateway has logged in with the gateway server, but we failed to connect to rest
    /// </summary>
    [pbr::OriginalName("LOGIN_STATUS_LOGGED_IN_GATEWAY")] LoggedInGateway = 3,
    /// <summary>
    /// We have logged into both the rest and gateway servers
    /// </summary>
    [pbr::OriginalName("LOGIN_STATUS_LOGGED_IN")] LoggedIn = 4,
  }

}

#endregion Designer generated code
