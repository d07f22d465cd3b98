using System;

namespace DrameNix.Common.Authentication;

/// <summary>
///     Contains the access token value and its expiration date.
/// </summary>
public struct AccessToken
{
    /// <summary>
    ///     The access token value.
    /// </summary>
    public string Token { get; set; }

    /// <summary>
    ///     The expiration date of the token.
    /// </summary>
    public DateTime Expiry { get; set; }
}
