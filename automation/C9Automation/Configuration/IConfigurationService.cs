/*
 * Configuration source for tests. It exposes the user set, trader and environment settings, and
 * resolves the executable path, start arguments and credentials per API and per firm.
 */
namespace C9Automation.Configuration
{
  using BackEndApis;

  public interface IConfigurationService
  {
    UserSetType UserSetType { get; }

    /// <summary>
    /// TraderConfig can be set, while EnvironmentConfig is read-only, so callers can swap trader
    /// settings through this interface but not the environment.
    /// </summary>
    TraderConfig TraderConfig { get; set; }

    EnvironmentConfig EnvironmentConfig { get;  }

    string GetDrameNixExePath();

    string GetStartArgs(EnvironmentConfig environmentConfig);

    string BuildStartArgs(EnvironmentConfig environmentConfig, string startArgs);

    string BuildStartArgs(string startArgs);

    ApiKeyPair GetApiKeyPair(string apiName, long firmId);

    ApiKeyPair GetApiKeyPair(EnvironmentConfig environmentConfig, string apiName, long firmId);

    OAuthCredentials GetOAuthCredentials(EnvironmentConfig environmentConfig, string apiName);

    PortalCredentials GetPortalCredentials(EnvironmentConfig environmentConfig);

    TraderCredentials GetTraderCredentials(EnvironmentConfig environmentConfig, long firmId);
  }
}
